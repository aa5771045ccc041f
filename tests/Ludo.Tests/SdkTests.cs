using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TeldaLio;
using UnityEngine;
using Xunit;
using Zenject;

namespace Ludo.Tests
{
    /// <summary>The SDK's jobs through its own classes, booted as MMWrapperBS boots them, on the stand-ins.</summary>
    public class SdkTests : Player, IClassFixture<ServerFixture>
    {
        public SdkTests()
        {
            StartSdk();
        }

        [Fact]
        public void PersistentDbKeepsTypedValuesInTheStore()
        {
            PersistentDB pdb = PersistentDB.getInstance();
            object heard = null;
            pdb.AddChangeListener((value, id) => heard = value, "coins", "wallet");

            pdb.Set("coins", 1250, false, "wallet");
            pdb.Set("best", 9876543210L, false, "wallet");
            pdb.Set("ratio", 1.5f, false, "wallet");
            pdb.Set("name", "Asha", true, "wallet");
            pdb.Set("town", "Besançon", false, "wallet");
            pdb.Set("music", false, false, "wallet");
            pdb.Set("ladder", new[] { 100, 200, 500 }, false, "wallet");

            Assert.Equal(1250, heard);
            Assert.Equal(1250, pdb.GetSkipCache("coins", 0, false, "wallet"));
            Assert.Equal(9876543210L, pdb.GetSkipCache("best", 0L, false, "wallet"));
            Assert.Equal(1.5f, pdb.GetSkipCache("ratio", 0f, false, "wallet"));
            Assert.Equal("Asha", pdb.GetSkipCache("name", "", true, "wallet"));
            Assert.Equal("Besançon", pdb.GetSkipCache("town", "", false, "wallet"));
            Assert.False(pdb.GetSkipCache("music", true, false, "wallet"));
            Assert.Equal(new[] { 100, 200, 500 }, pdb.GetSkipCache("ladder", new int[0], false, "wallet"));
            Assert.Equal(1250, pdb.GetFromTag("wallet")["coins"]);
            Assert.True(pdb.Has("coins", false, "wallet"));

            pdb.Delete("coins", false, "wallet");
            Assert.False(pdb.Has("coins", false, "wallet"));
            Assert.Equal(-1, pdb.Get("coins", -1, false, "wallet"));
        }

        [Fact]
        public void InternetCheckReportsTheServerTime()
        {
            long serverTime = 0;
            ConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(t => serverTime = t);

            Assert.True(RunUntilReal(() => serverTime != 0, 30f));
            Assert.InRange(serverTime, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);
        }

        const string Config = "{\"configs\":[{\"key\":\"match_making_timer\",\"type\":\"long\",\"default_value\":\"30\"}," +
            "{\"key\":\"active_languages\",\"type\":\"string[]\",\"default_value\":\"[lang_eng;lang_hind]\"}," +
            "{\"key\":\"bet_rule\",\"type\":\"rule_long\",\"default_value\":\"if coma<long>(\\\"match_making_timer\\\",\\\"\\\") > 20 and get<int>(\\\"level\\\",\\\"player\\\",0,false) >= 5 then return int 500 else return int 100\"}," +
            "{\"key\":\"promo_rule\",\"type\":\"rule_long\",\"default_value\":\"if coma<string>(\\\"promo_banner\\\",\\\"\\\") == \\\"on\\\" then return int 1 else return int 0\"}," +
            "{\"key\":\"rate_link\",\"type\":\"url\",\"default_value\":\"market://details?id=ludo\"}," +
            "{\"key\":\"bot_speed\",\"type\":\"double\",\"default_value\":\"1.5\"}]}";

        [Fact]
        public void ComaSyncAtBootReadsTheServersConfig()
        {
            PersistentDB.getInstance().Set("level", 6, false, "player");

            BootWithComa(Config);

            Assert.Equal(CoMaSyncStatus.Success, new CoMaLoadOperation().ComaSyncStatus());
            CoMaClient coma = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance());
            Assert.Equal(30L, coma.Get<long>("match_making_timer", "", -1L));
            Assert.Equal(500L, coma.Get<long>("bet_rule", "", -1L));
            // a rule comparing a key the config lacks, a url, a decimal on a device whose decimal mark is a comma
            Assert.Equal(0L, coma.Get<long>("promo_rule", "", -1L));
            Assert.Equal("market://details?id=ludo", coma.Get<string>("rate_link", "", ""));
            InCulture("de-DE", () => Assert.Equal(1.5, coma.Get<double>("bot_speed", "", -1.0)));
        }

        [Fact]
        public void HindiTextGoesThroughTheConverter()
        {
            BootWithComa(Config);
            ProjectContext.Instance.Install(typeof(ProjectInstaller));
            RLocalizationManager localization = ProjectContext.Instance.Container.Resolve<RLocalizationManager>();
            MMWrapperBS.OnComaDone();

            string glyphs = localization.GetActionMap()["lang_hind"]("कि");
            Assert.Equal(new[] { 0xBF, 0x95 }, glyphs.Select(c => (int)c));
            Assert.Equal("Play", localization.GetActionMap()["lang_eng"]("Play"));
        }

        [Fact]
        public void RulesComputeFromStoredValues()
        {
            PersistentDB.getInstance().Set("level", 7, false, "player");

            int reward = RuleEvaluationManager.EvaluateRule(
                "if get<int>(\"level\",\"player\",0,false) >= 10 then return int 5 else if get<int>(\"level\",\"player\",0,false) >= 5 then return int 3 else return int 1", 0);
            int sum = RuleEvaluationManager.EvaluateRule("if ((10 - 4) / 2) == 3 then return int (5 - 2 * 2 + 7) else return int -1", 0);

            Assert.Equal(3, reward);
            Assert.Equal(8, sum);
            Assert.True(RuleEvaluationManager.EvaluateRule("if timesince(1699999000) > 600 then return bool true else return bool false", false));

            // a rule that does not parse gives the default
            Assert.Equal(7, RuleEvaluationManager.EvaluateRule("if then return int 5", 7));
            Assert.Equal("default", RuleEvaluationManager.EvaluateRuleTag("if then return tag \"a\"", "default"));
            Assert.Null(RuleEvaluationManager.EvaluateRuleTagArray("if then return tag[] \"[a;b]\""));

            // decimals are written with a point, whatever the device's decimal mark
            InCulture("de-DE", () =>
            {
                Assert.Equal(0, RuleEvaluationManager.EvaluateRule("if 1.5 < 1.25 then return int 1 else return int 0", -1));
                Assert.Equal(new List<float> { 1.5f, 2.25f }, RuleEvaluationManager.EvaluateRule("if 1 == 1 then return float[] \"[1.5;2.25]\" else return float[] \"[]\"", new List<float>()));
            });
        }

        static void InCulture(string name, Action work)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(name);
            try
            {
                work();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SegmentsSplitUsersOnceAndKeepTheirPlace()
        {
            PersistentDB.getInstance().SetMMId("5f3a9c0e7b21d4e8a6c90f12");
            const string rule = "if segment(3,\"exp2\",0,50,\"A\") then return tag \"a\" else if segment(3,\"exp2\",50,100,\"B\") then return tag \"b\" else return tag \"none\"";

            string first = RuleEvaluationManager.EvaluateRuleTag(rule, "default");
            PersistentDB.getInstance().SetMMId("0000000000000000000000ff");

            Assert.Contains(first, new[] { "a", "b" });
            Assert.Equal(first, RuleEvaluationManager.EvaluateRuleTag(rule, "default"));
        }
    }
}
