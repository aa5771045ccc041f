using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidStandIn;
using Microsoft.Data.Sqlite;
using TeldaLio;
using UnityEngine;
using Xunit;
using Zenject;

namespace Ludo.Tests
{
    /// <summary>The SDK's service jobs through the first commit's classes, on the stand-in server and Android side.</summary>
    public class ServiceTests : Player, IClassFixture<ServerFixture>
    {
        readonly ApiState server;
        readonly UniversalStaticConfiguration config = UniversalStaticConfiguration.getInstance();

        public ServiceTests(ServerFixture fixture)
        {
            server = StandInServer.State(fixture.App);
            StartSdk();
        }

        /// <summary>Waits until the MMAadhar identity is known (registered with the stand-in server if new).</summary>
        void WithIdentity()
        {
            bool ready = false;
            MMAadharClient.getInstance(config).PostMMIDAndSecretLoaded((id, secret) => ready = true);
            MMAadharClient.getInstance(config).LoadMMIDAndSecret(new Dictionary<string, object>(), () => { });
            Assert.True(RunUntilReal(() => ready, 20f));
        }

        /// <summary>The parts of MMWrapperBS's boot these jobs rest on (the CoMa sync left out: its in-memory copy is made once per process).</summary>
        void Boot()
        {
            MMAadharGameObjectWrapper.SetConfiguration(config);
            PersistentDB.getInstance().SetGameName("LUDOMM");
            new GameObject("MMAadhar").AddComponent<MMAadharGameObjectWrapper>();
            WithIdentity();
            GCMController.getInstance(config);
            MMWrapperBS.StartUploadingTasks();
        }

        [Fact]
        public void BootRegistersThePushTokenWithTheServer()
        {
            Boot();

            Assert.True(RunUntilReal(() => PersistentDB.getInstance().Has("sns_endpoint_arn_sha256", false, "DEFAULT"), 20f));
            lock (AndroidRecord.Entries) Assert.Contains(AndroidRecord.Entries, e => e.StartsWith("registerForGCM"));
        }

        [Fact]
        public void AppUpdateMigratesTheShippedConfigAndCallsBack()
        {
            PersistentDB.getInstance().SetBuildVersion("1.0");
            Application.version = "2.0";
            CoMaLoadOperation done = null;
            try
            {
                CoMaClient.getInstance(config).PreComaSync(op => done = op);
            }
            finally
            {
                Application.version = "1.0";
                PersistentDB.getInstance().SetBuildVersion("1.0");
            }

            Assert.NotNull(done);
            string temp = Path.Combine(Application.persistentDataPath, "TempComa", "ConfigData.db");
            using (var db = new SqliteConnection("Data Source=" + temp + ";Pooling=false"))
            {
                db.Open();
                SqliteCommand count = db.CreateCommand();
                count.CommandText = "SELECT COUNT(*) FROM ConfigTable";
                Assert.True(Convert.ToInt64(count.ExecuteScalar()) > 0);
            }
            Assert.True(PersistentDB.getInstance().Get("coma_update_on_app_update_status", false, false, "coma_load_op"));
        }

        [Fact]
        public void LedgerQueriesSumAndDateTheRecords()
        {
            LedgerManager ledger = LedgerManager.getInstance();
            long now = TimeManager.Instance.currentTimestamp();
            using (var db = new SqliteConnection("Data Source=" + ledger.GetLedgerFilePath() + ";Pooling=false"))
            {
                db.Open();
                SqliteCommand insert = db.CreateCommand();
                insert.CommandText = "INSERT INTO LedgerTable (timestamp, type, flow, wallet, amount, level) VALUES "
                    + "(" + (now - 100) + ", 'bet', 'sink', 'coin', 50, 3), (" + (now - 40) + ", 'bet', 'sink', 'coin', 70, 4), (" + (now - 10) + ", 'win', 'source', 'coin', 120, 4)";
                insert.ExecuteNonQuery();
            }

            Assert.Equal(120f, ledger.Aggregate("bet", "sink"));
            Assert.Equal(120f, ledger.Aggregate("win"));
            Assert.InRange(ledger.TimeSinceLastRecord("bet", "sink", "coin"), 40, 45);
            Assert.Equal(1, ledger.SinceLastX("level", 3));
        }

        [Fact]
        public void WalletSyncAndRewardsReachTheServerAndTheLocalBalance()
        {
            WithIdentity();
            bool synced = false;
            WalletTaskTrigger.GetWallet(() => synced = true);
            Assert.True(RunUntilReal(() => synced, 20f));
            long balance = PersistentWalletManager.getInstance().GetCurrency(Currency.COIN);
            Assert.Equal(server.Identities[MMAadharClient.getInstance(config).MMID].Balances[0], balance);

            bool shared = false, reported = false;
            WalletTaskTrigger.UpdateWalletForShare(Currency.COIN, 50, () => shared = true, () => { });
            Assert.True(RunUntilReal(() => shared && PersistentWalletManager.getInstance().GetCurrency(Currency.COIN) == balance + 50, 20f));
            WalletTaskTrigger.UpdateWalletForReportAbuse(Currency.COIN, 30, () => reported = true, () => { });
            Assert.True(RunUntilReal(() => reported && PersistentWalletManager.getInstance().GetCurrency(Currency.COIN) == balance + 80, 20f));
        }

        [Fact]
        public void TheWalletOutlivesARestartOfTheServer()
        {
            WithIdentity();
            string file = Path.Combine(Application.persistentDataPath, "server-identities.json"), fixture = Environment.GetEnvironmentVariable("LUDO_SERVER");
            Microsoft.AspNetCore.Builder.WebApplication Restart()
            {
                var app = StandInServer.Start("http://127.0.0.1:0", false, file);
                Environment.SetEnvironmentVariable("LUDO_SERVER", StandInServer.Address(app));
                return app;
            }
            bool shared = false, synced = false;
            try
            {
                var first = Restart();
                WalletTaskTrigger.UpdateWalletForShare(Currency.COIN, 50, () => shared = true, () => { });
                Assert.True(RunUntilReal(() => shared, 20f));
                long balance = PersistentWalletManager.getInstance().GetCurrency(Currency.COIN);
                first.StopAsync().Wait();
                var second = Restart();
                WalletTaskTrigger.GetWallet(() => synced = true);
                Assert.True(RunUntilReal(() => synced, 20f));
                second.StopAsync().Wait();
                Assert.Equal(balance, PersistentWalletManager.getInstance().GetCurrency(Currency.COIN));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LUDO_SERVER", fixture);
            }
        }

        [Fact]
        public void AdRewardsStopAtTheServersDailyLimit()
        {
            WithIdentity();
            server.AdRewardLimit = 0;
            bool? reached = null, failed = null;
            try
            {
                WalletTaskTrigger.CheckAdLimit(() => reached = true, () => reached = false, () => { });
                Assert.True(RunUntilReal(() => reached != null, 20f));
                WalletTaskTrigger.UpdateWallet(Currency.COIN, 50, () => failed = false, () => failed = true, RewardState.Available);
                Assert.True(RunUntilReal(() => failed != null, 20f));
            }
            finally
            {
                server.AdRewardLimit = 10;
            }
            Assert.True(reached);
            Assert.True(failed);
        }

        [Fact]
        public void ForceUpdateFlagFollowsTheServersMinimumVersion()
        {
            server.MinVersion = "99";
            Boot();
            ForceUpdateManager.getInstance(config);

            Assert.True(RunUntilReal(() => PersistentDB.getInstance().Get("should_force_update-" + Application.version, false, false, "DEFAULT"), 20f));
        }

        [Fact]
        public void ReceiptValidationAnswersUnpaid()
        {
            string error = null;
            IAPHelper.validate(config.getBaseUrl(), new Dictionary<string, object> { { "receipt", "r-1" } }, r => error = "paid", e => error = e);

            Assert.True(RunUntilReal(() => error != null, 20f));
            Assert.Equal("unpaid", error);
        }

        [Fact]
        public void MaintenanceWindowComesFromTheServer()
        {
            server.DowntimeWarn = 1700000000;
            long warn = 0;
            ServerMaintenanceService.MaintenenceWarningTime(t => warn = t);

            Assert.True(RunUntilReal(() => warn != 0, 20f));
            Assert.Equal(1700000000, warn);
        }

        [Fact]
        public void ConnectivityListenersMayAddListenersWhileRun()
        {
            ConnectivityManager connectivity = ConnectivityManager.getInstance(config);
            int outer = 0, inner = 0;
            connectivity.SetListener("outer-test", done =>
            {
                outer++;
                connectivity.SetListener("inner-test", d => { inner++; d(true); }, 0);
                done(true);
            }, 0);

            Assert.True(RunUntilReal(() => inner == 1, 20f));
            Assert.Equal(1, outer);
        }

        [Fact]
        public void LogsAndDatabasesAreUploadedToTheServer()
        {
            MiviVo.Info("a line for the uploaded log");
            LedgerManager.getInstance();
            Boot();
            string mmid = PersistentDB.getInstance().GetMMId();

            Assert.True(RunUntilReal(() => { lock (server) return new[] { "DEBUGLOGS", "LEDGER" }.All(t => server.Uploads.ContainsKey(mmid + "/" + t)); }, 20f));
        }

        [Fact]
        public void ProfilesAreSavedAndListed()
        {
            WithIdentity();
            bool? saved = null;
            List<Dictionary<string, object>> profiles = null;
            SaveAndLoadManager.getInstance(config).SaveProfile("test-profile", ok => saved = ok);
            Assert.True(RunUntilReal(() => saved != null, 20f));
            SaveAndLoadManager.getInstance(config).GetListOfProfiles(list => profiles = list);
            Assert.True(RunUntilReal(() => profiles != null, 20f));

            Assert.True(saved);
            Assert.Contains(profiles, p => (string)p[SaveAndLoadManager.PROFILE_NAME] == "test-profile");
        }
        static string Row(string tag, string key, string type, string value, string experiment = "")
        {
            return "{\"tag\":\"" + tag + "\",\"key\":\"" + key + "\",\"type\":\"" + type + "\",\"default_value\":\"" + value + "\"" + experiment + "}";
        }

        static string[] AndroidEntriesAfter(int count)
        {
            lock (AndroidRecord.Entries) return AndroidRecord.Entries.Skip(count).ToArray();
        }

        [Fact]
        public void ComaHandsOutTagsMapsObjectArraysAndExperimentsInTheirWindow()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            BootWithComa("{\"config_version\":7,\"configs\":[" + string.Join(",",
                Row("shop", "items", "tag[]", "[item_1;item_2]"), Row("item_1", "name", "string", "Dice"), Row("item_2", "name", "string", "Board"),
                Row("offer_a", "price", "long", "500"), Row("offer_a", "ladder", "long[]", "[1;2]"),
                Row("offer_a", "first", "tag", "item_1"), Row("offer_a", "all", "tag[]", "[item_1;item_2]"),
                Row("", "exp_live", "long", "1", ",\"exp_value\":\"2\",\"exp_start_ts\":" + (now - 100) + ",\"exp_end_ts\":" + (now + 100)),
                Row("", "exp_over", "long", "1", ",\"exp_value\":\"3\",\"exp_start_ts\":" + (now - 200) + ",\"exp_end_ts\":" + (now - 100)),
                Row("", "exp_always", "long", "1", ",\"exp_value\":\"4\"")) + "]}");
            CoMaClient coma = CoMaClient.getInstance(config);

            Assert.Equal(7, ComaInMemDB.getInstance().GetMaxConfigVersion());
            Assert.Equal(new List<string> { "item_1", "item_2" }, coma.GetValueTagArray("items", "shop"));
            Assert.Equal(new[] { "Dice", "Board" }, coma.GetObjectArray("items", "shop").Select(i => ((Dictionary<string, object>)i)["name"]));
            Dictionary<string, object> offer = coma.GetMapFromTag("offer_a");
            Assert.Equal(500L, offer["price"]);
            Assert.Equal(new List<long> { 1, 2 }, offer["ladder"]);
            Assert.Equal("Dice", ((Dictionary<string, object>)offer["first"])["name"]);
            Assert.Equal(2, ((List<object>)offer["all"]).Count);
            Assert.Equal(2L, coma.Get<long>("exp_live", "", -1L));
            Assert.Equal(1L, coma.Get<long>("exp_over", "", -1L));
            Assert.Equal(4L, coma.Get<long>("exp_always", "", -1L));
        }

        [Fact]
        public void NotificationsAreScheduledFromComaWhenTheirStateKeysChange()
        {
            ProjectContext.Instance.Install(typeof(ProjectInstaller));
            NotificationManager notifications = ProjectContext.Instance.Container.Resolve<NotificationManager>();
            BootWithComa(File.ReadAllText(ComaEndpoints.DefaultFile));
            int before = AndroidEntriesAfter(0).Length;

            notifications.CreateNewFreeCoinNotification();
            LPAdManager.getInstance().UpdateSuccessfulAdwatch();
            PersistentDB.getInstance().Set<long>(LPAdManager.NEXT_REWARD_TS_KEY, 0); // the hourly reward open again for the other tests

            string[] scheduled = AndroidEntriesAfter(before).Where(e => e.StartsWith("scheduleLocalNotification standard placement=1 tag=free_coins")).ToArray();
            Assert.Contains(scheduled, e => e.Contains(" in=240000 ") && e.Contains("\"title\":\"Free coins\""));
            Assert.Contains(scheduled, e => e.Contains(" in=3600000 "));
        }

        [Fact]
        public void SharesReachAndroidAsChooserIntentsWithTheirText()
        {
            BootWithComa(File.ReadAllText(ComaEndpoints.DefaultFile));
            int before = AndroidEntriesAfter(0).Length;
            bool shared = false;

            Sharing.ShareCode("classic", "4821");
            SocialSharing.shareOn(new EachItemInfo { text = "Play Ludo", branchUrl = "https://ludo.invalid/s/1", OnSuccess = () => shared = true }, ShareTypes.facebook, "com.facebook.katana");

            string[] started = AndroidEntriesAfter(before).Where(e => e.StartsWith("startActivity Intent(android.intent.action.CHOOSER")).ToArray();
            Assert.Equal(2, started.Length);
            Assert.Contains("android.intent.extra.TEXT=Join my classic Ludo room with the code 4821", started[0]);
            Assert.Contains("android.intent.extra.TITLE=Share the room code", started[0]);
            Assert.Contains("android.intent.extra.TEXT=https://ludo.invalid/s/1", started[1]);
            Assert.True(shared);
        }

        [Fact]
        public void AdsShowBannerInterstitialAndRewardFreeCoinsOncePerHour()
        {
            var heard = new List<string>();
            Application.LogCallback listen = (message, stack, type) => { lock (heard) heard.Add(message); };
            Application.logMessageReceived += listen;
            try
            {
                WithIdentity();
                ProjectContext.Instance.Install(typeof(ProjectInstaller));
                MMAdManager ads = MMAdManager.Instance;
                ads.Initialize();
                bool interstitial = false, rewarded = false, credited = false;
                ads.ShowBannerAdTop();
                ads.OnInterstitialLoadSuccess = ads.ShowInterstitial;
                ads.OnInterstitialAdShowSuccess = () => interstitial = true;
                ads.LoadInterstitial();
                LPAdManager lp = LPAdManager.getInstance();
                PersistentDB.getInstance().Set<long>(LPAdManager.NEXT_REWARD_TS_KEY, 0);
                lp.ShowRewardedVideo(() => rewarded = true);
                Engine.RunFrames(3);
                Assert.Contains("IronSource.displayBanner", heard);
                Assert.True(interstitial && rewarded);

                WalletTaskTrigger.GetWallet(() => credited = true);
                Assert.True(RunUntilReal(() => credited, 20f));
                credited = false;
                long balance = PersistentWalletManager.getInstance().GetCurrency(Currency.COIN);
                long reward = lp.GetAdWatchReward();
                WalletTaskTrigger.UpdateWallet(Currency.COIN, reward, () => { credited = true; lp.UpdateSuccessfulAdwatch(); }, () => { }, lp.GetHourlyRewardState());
                Assert.True(RunUntilReal(() => credited, 20f));
                Assert.Equal(balance + reward, PersistentWalletManager.getInstance().GetCurrency(Currency.COIN));
                Assert.Equal(RewardState.NotAvailable, lp.GetHourlyRewardState());
                Assert.InRange(lp.GetNextRewardTimeLeft(), 3590, 3600);
            }
            finally
            {
                Application.logMessageReceived -= listen;
                PersistentDB.getInstance().Set<long>(LPAdManager.NEXT_REWARD_TS_KEY, 0);
            }
        }

        [Fact]
        public void UploadsRepeatEveryFiveMinutesOfSimulatedTime()
        {
            MiviVo.Info("a line for the uploaded log");
            Boot();
            string logs = PersistentDB.getInstance().GetMMId() + "/DEBUGLOGS";
            Assert.True(RunUntilReal(() => { lock (server) return server.Uploads.ContainsKey(logs); }, 20f));
            lock (server) server.Uploads.Remove(logs);

            Engine.RunSeconds(FileUploader.UPLOAD_CRON_TIMEGAP + 10);

            Assert.True(RunUntilReal(() => { lock (server) return server.Uploads.ContainsKey(logs); }, 20f));
        }
    }
}
