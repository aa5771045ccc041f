// The scene files are not written: this table maps each scene name that the code loads to the objects that scene holds,
// by class name, and builds them through a Zenject scene context (installers first, then injection, then Awake).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace Host
{
    public static class Scenes
    {
        static readonly Assembly Game = Assembly.Load("Ludo");

        /// <summary>The popups' exit clips end with the animation event DisableParent.</summary>
        static Scenes()
        {
            Animator.ClipEvents["BounceOut"] = Animator.ClipEvents["ZoomOut"] = "DisableParent";
        }

        /// <summary>Scene name: its installers, then its objects, each a path ("Parent/Child" for a child object; a trailing "!":
        /// the scene holds it inactive) and the components it holds ("Type:field*N": its array field holds N blank elements;
        /// "Type:field": its field holds the scene's object named as the field, a prefab;
        /// ">Id": the blank the injection makes for that id goes under this object, as a popup's texts and buttons).
        /// As the scene's ZenjectBinding did, each object is also bound under its name as id.</summary>
        static readonly Dictionary<string, (string[] installers, (string path, string[] components)[] objects)> Table =
            new Dictionary<string, (string[], (string, string[])[])>
        {
            { Program.FirstScene, (new string[0], new[] {
                ("Bootstrap", new[] { "LPUnidux", "MMWrapperBS", "Bootstrap", "TestConnectivityManager", "UISpriteProvider:images*1" }),
                ("Bootstrap/BootstrapCanvas", new[] { "BootstrapViewModel" }),
                ("ForceUpdatePopup", new[] { "ForceUpdatePopupInteractor" }),
                ("ForceUpdatePopup/ForceUpdatePopupPresenter", new[] { "ForceUpdateViewModel", "ForceUpdatePopupPresenter" }),
                ("ForceUpdatePopup/ForceUpdatePopupPresenter/ForceUpdateTint!", new[] { "UnityEngine.UI.Image" }),
                ("ForceUpdatePopup/ForceUpdatePopupPresenter/UpdatePopupBanner!", new[] { "UnityEngine.UI.Image" }),
                ("ForceUpdatePopup/ForceUpdatePopupPresenter/UpdateButton!", new[] { "UnityEngine.UI.Button" }),
                ("ForceUpdatePopup/ForceUpdatePopupPresenter/UpdateGameHeaderText!", new[] { "TMPro.TextMeshProUGUI" }),
                ("ForceUpdatePopup/ForceUpdatePopupPresenter/UpdateGameBodyText!", new[] { "TMPro.TextMeshProUGUI" }) }) },
            { "FbLoginScene", Screen("FbLoginScreenInteractor", "FbLoginScreenPresenter", "FbLoginScreenViewModel") },
            { "IntroScene", Screen("IntroScreenInteractor", "IntroScreenPresenter", "IntroScreenViewModel") },
            { "NewChoiceScene", Screen("NewChoiceScreenInteractor", "NewChoiceScreenPresenter", "NewChoiceScreenViewModel",
                Share("SharePanelHolderForChoice")) },
            { "NewModeScene", Screen("NewModeScreenInteractor", "NewModeScreenPresenter", "NewModeScreenViewModel",
                Popup("EnterCodePopup", "InputCodePvt", "JoinCode", "EnterCodePopupClose", "EnterCodeText", "PrivateJoinCodeButtonText"),
                Popup("PrivateTableChoicePopup", "OnlineWithFrindsChoiceText", "CreatTableText", "JoinTableInfoText", "JoinTableText"),
                Popup("ResumePopup", "ResumePopupClose", "ResumeHeader", "ResumeSubHeader", "ResumeYesText", "ResumeNoText", "ResumeYes", "ResumeNo"),
                ("OnlineInfoSurfacePanel!", new[] { ">OnlineMultiplayer2P", ">OnlineMultiplayer4P", ">Online2PSelected", ">Online2PUnSelected",
                    ">Online4PSelected", ">Online4PUnSelected", ">StartMatchButton", ">StartMatchButtonText", ">SelectBetText", ">OnlineChoiceText" }),
                ("PrivateInfoSurfacePanel!", new[] { ">CreatePvt", ">JoinPvt" }),
                ("VsComputerInfoSurfacePanel!", new[] { ">VsComputer2P", ">VsComputer4P", ">VsComputerStartButton", ">VsComputer2PSelected",
                    ">VsComputer2PUnSelected", ">VsComputer4PSelected", ">VsComputer4PUnSelected", ">VsCompChoiceText", ">VsCompNoOfPlayerText", ">VsCompPlayText" }),
                ("LocalInfoSurfacePanel!", new[] { ">LocalMultiplayer2P", ">LocalMultiplayer4P", ">LocalMultiplayerStartButton", ">Local2PSelected",
                    ">Local2PUnSelected", ">Local4PSelected", ">Local4PUnSelected", ">LocalChoiceText", ">NoOfPlayerText", ">PlayText" })) },
            { "RuleScene", Screen("RuleScreenInteractor", "RuleScreenPresenter", "RuleScreenViewModel",
                ("RulePanel", new[] { "UnityEngine.Animator", "EE.PopupTransitionAnim", ">HideRulePanelButton", ">GotItText" }),
                Rules("Classic", "Play3"), Rules("Cricket", "Special2"), Rules("Quick", "Play3")) },
            { "GameSummaryScene", Screen("GameSummaryInteractor", "GameSummaryScreenPresenter", "SummaryScreenViewModel",
                Share("SharePanelHolderGameSummary").Prepend(("", new[] { "UnityEngine.Animator" })).ToArray()) },
            { "HeaderScene", Screen("HeaderInteractor", "HeaderPresenter", "HeaderScreenViewModel") },
            { "InGameheaderScene", Screen("InGameHeaderScreeninteractor", "InGamePresenter", "InGameHeaderScreenViewModel",
                Popup("AreYouSure", "AreYouSureNo", "AreYouSureYes", "YesButtonText", "NoButtonText", "PopupHeader", "PopupSubText", "SubTextBetAmountLost"),
                Popup("FreeCoinPopup", "FreeCoinHeader", "FreeCoinSubText1", "TimeLeftSubText", "FreeCoinSubText2", "WatchAdButtonYes",
                    "WatchAdButtonInActive", "WatchAdButtonText", "NoWatchAdButtonText", "FreeCoinsPopupCloseButton", "FreeCoinAdAvailableText"),
                Popup("RewardCoinPopup", "RewardCoinHeader", "RewardCoinSubText", "RewardButton", "RewardButtonText", "RewardCoinsPopupCloseButton",
                    "CoinAmountText", "RewardAmountButtonText", "RewardCoinsText"),
                Popup("SettingsPopup", "SettingsHeader", "SettingsEnglishSelected", "SettingsEnglishUnSelected", "SettingsHindiSelected",
                    "SettingsHindiUnSelected", "SettingsClose", "SettingsVibration", "Music_Sfx_Text", "SettingsAccept", "SessionIdText", "ReportAbuseButton", "ReportInfo", "ReportAbuseText"),
                Popup("ReportAbusePopup", "crossButton", "AbuserImage", "AbuserName"),
                Popup("ReportAbuseConfirm", "AbuseConfirmButton", "AbuseDeclineButton", "AbuserImage2", "AbuserName2", "ReportConfirmInfo",
                    "AbuseConfirmQuestionText", "AbuseConfirmYes", "AbuseConfirmNo"),
                Popup("SharePopup", "SharePopupHeader", "SharePopupBodyText", "SharePopupPanelHolder", "SharePopupCloseButton")) },
            { "DisconnectionScene", Screen("DisconnectionScreenInteractor", "DisconnectionScreenPresenter", "DisconnectionScreenViewModel",
                Popup("SessionTimeoutBanner:UnityEngine.UI.Image", "SessionTimeoutHeader"),
                Popup("DisconnectionBanner", "DisconnectionHeader", "reconnectButton", "ReconnectText"),
                Popup("DisconnectionOnlineBanner", "DisconnectionOnlineHeader", "reconnectOnlineButton", "ReconnectOnlineText"),
                Popup("NoInternetConnectionBanner", "NoInternetConnectionHeader"),
                Popup("PvtCreatorLeftBanner:UnityEngine.UI.Image", "PvtCreatorLeftHeader", "PvtCreatorLeftSubText"),
                Popup("PvtTableFullBanner:UnityEngine.UI.Image", "PvtTableFullHeader", "PvtTableFullSubText"),
                Popup("InsufficientBanner:UnityEngine.UI.Image", "InsufficientHeader", "InsufficientSubText"),
                Popup("LSTCBanner", "LSTCHeader", "LSTCAcceptButton", "LSTCEnglishSelected", "LSTCEnglishUnSelected", "LSTCHindiSelected",
                    "LSTCHindiUnSelected", "LSTCAcceptButtonText"),
                Popup("FbDisconnectionBanner", "FBreconnectButton", "FBReconnectText", "FBDisconnectionHeader"),
                Popup("ExitFromGameBanner", "ExitFromGameBanner", "ExitFromGameButton", "ExitFromGameButtonText"),
                Popup("MatchMakingDisconnectionBanner", "MatchMakingReconnectButton", "MathMakingReconnectText", "MatchMakingDisconnectionHeader"),
                Popup("ReconnectionTimeoutBanner", "ReconnectionTimeoutButton", "ReconnectionTimeoutText", "ReconnectionTimeoutHeader"),
                Popup("RematchDisconnectionBanner", "RematchGoHomeButton", "RematchGoHomeText", "RematchDisconnectionHeader"),
                Popup("SM_Banner", "SM_Header", "SM_Message", "SM_Timer_Message", "SM_Timer", "SM_Button", "SM_Button_Text")) },
            { "WrongCodeScene", Screen("WrongCodeScreenInteractor", "WrongCodeScreenPresenter", "WrongCodeScreenViewModel") },
            { "Loadingscene", Screen("LoadingScreenInteractor", "LoadingScreenPresenter", "LoadingScreenViewModel",
                ("JoinedPlayers", new[] { "TMPro.TextMeshProUGUI" }), ("JoinedPlayers/Icon", new[] { "UnityEngine.UI.Image" })) },
            { "SoftLoaderScene", Screen("SoftLoaderInteractor", "SoftLoaderPresenter", "SoftLoaderViewModel") },
            { "RematchScene", Screen("RematchSceneInteractor", "RematchScenePresenter", "RematchSceneViewModel",
                new[] { "2P_RematchPlayer1/Player_1", "2P_RematchPlayer2/Player_2", "4P_RematchPlayer1/Player_1", "4P_RematchPlayer2/Player_2",
                    "4P_RematchPlayer3/Player_3", "4P_RematchPlayer4/Player_4" }.SelectMany(path => new[] {
                    (path.Split('/')[0], new string[0]), (path, new[] { "EachRematchPlayerPrefabScript" }) })
                    .Append(("", new[] { "RematchActuator" })).ToArray()) },
        };

        /// <summary>A screen: the interactor at the root, the presenter and its view model on the child it shows and hides; more
        /// objects go under the presenter's object (path "": more components on the interactor's).</summary>
        static (string[], (string, string[])[]) Screen(string interactor, string presenter, string viewModel, params (string path, string[] components)[] more)
        {
            string canvas = interactor + "/" + presenter;
            presenter = presenter.TrimEnd('!');
            var objects = new List<(string, string[])> { (interactor, new[] { interactor }), (canvas, new[] { viewModel, presenter }) };
            objects.AddRange(more.Select(o => (o.path == "" ? interactor : canvas.TrimEnd('!') + "/" + o.path, o.components)));
            return (new string[0], objects.ToArray());
        }

        /// <summary>A mode's rules panel under the rule screen's popup, holding its texts.</summary>
        static (string, string[]) Rules(string mode, string last)
        {
            string[] texts = { "Header", "WinHeader", "PlayHeader", "SpecialHeader", "Win1", "Win2Small", "Play1", "Play2", "Special1", last };
            return ("RulePanel/" + mode + "Rule", new[] { "UnityEngine.UI.Image" }.Concat(texts.Select(t => ">" + mode + t)).ToArray());
        }

        /// <summary>The share panel under its holder, with the icon prefab it makes one of per share type.</summary>
        static (string, string[])[] Share(string holder)
        {
            string panel = holder + "/SharePanel";
            return new[] { (holder, new string[0]), (panel, new[] { "SharePanel:EachIconPrefab" }), (panel + "/Prefabs!", new string[0]),
                (panel + "/Prefabs/EachIconPrefab", new[] { "EachItemPrefabScript", "Host.ShareIcon" }) };
        }

        /// <summary>A popup the scene holds inactive ("Name" or "Name:Type"), with the texts and buttons under it; it pops in and out
        /// through its PopupTransitionAnim.</summary>
        static (string, string[]) Popup(string popup, params string[] children)
        {
            string[] parts = popup.Split(':');
            var components = new List<string> { "UnityEngine.Animator", "EE.PopupTransitionAnim" };
            if (parts.Length > 1) components.Add(parts[1]);
            return (parts[0] + "!", components.Concat(children.Select(c => ">" + c)).ToArray());
        }

        /// <summary>Creates the scene's objects (the roots inactive), then runs its context: installers, injection, activation.
        /// The blank UI objects that injection made for ids nothing binds (buttons, texts, images) are put under the object whose
        /// component holds them, where the scene held them, so they show and hide with it.</summary>
        public static void Build(string sceneName)
        {
            if (Boards.Build(sceneName)) return;
            if (!Table.TryGetValue(sceneName, out var scene))
            {
                Debug.LogError("Host: no scene named " + sceneName);
                return;
            }
            var made = new Dictionary<string, GameObject>();
            var components = new List<Component>();
            var inactive = new List<GameObject>();
            var holders = new Dictionary<string, GameObject>();
            var prefabFields = new List<(Component, FieldInfo)>();
            foreach (var (entry, types) in scene.objects)
            {
                string path = entry.TrimEnd('!');
                int slash = path.LastIndexOf('/');
                GameObject go = made.TryGetValue(path, out GameObject existing) ? existing : new GameObject(path.Substring(slash + 1));
                if (slash < 0) go.SetActive(false);
                else go.transform.SetParent(made[path.Substring(0, slash)].transform, false);
                if (entry.EndsWith("!")) inactive.Add(go);
                made[path] = go;
                foreach (string spec in types)
                {
                    if (spec.StartsWith(">")) { holders[spec.Substring(1)] = go; continue; }
                    string[] parts = spec.Split(':', '*');
                    Type t = Find(parts[0]);
                    if (t == null) continue;
                    Component c = go.AddComponent(t);
                    components.Add(c);
                    if (parts.Length == 3) Fill(c, parts[1], int.Parse(parts[2]));
                    if (parts.Length == 2) prefabFields.Add((c, t.GetField(parts[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)));
                }
            }
            foreach (var (c, f) in prefabFields)
            {
                UnityEngine.Object.DestroyImmediate((UnityEngine.Object)f.GetValue(c)); // the blank filled in for it
                f.SetValue(c, made.Values.First(g => g.name == f.Name));
            }
            foreach (GameObject go in inactive) go.SetActive(false);
            GameObject[] roots = made.Values.Where(g => g.transform.parent == null).ToArray();
            Type[] installers = scene.installers.Select(Find).Where(t => t != null).ToArray();
            SceneContext.Run(sceneName, roots, container =>
            {
                foreach (Component c in components.GroupBy(c => c.GetType()).Select(g => g.First()))
                    container.Bind(c.GetType()).FromInstance(c);
                foreach (GameObject go in made.Values)
                {
                    container.Bind(typeof(GameObject)).WithId(go.name).FromInstance(go);
                    container.Bind(typeof(RectTransform), typeof(Transform)).WithId(go.name).FromInstance(go.transform);
                    foreach (Component c in go.GetComponents<Component>().Where(c => !(c is Transform)))
                        container.Bind(c.GetType()).WithId(go.name).FromInstance(c);
                }
            }, installers);
            var blanks = new HashSet<GameObject>(SceneManager.GetSceneByName(sceneName).GetRootGameObjects().Where(g => !roots.Contains(g) && IsBlank(g)));
            foreach (Component c in components)
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    GameObject held = f.GetValue(c) is GameObject g ? g : (f.GetValue(c) as Component)?.gameObject;
                    if (held != null && blanks.Remove(held))
                        held.transform.SetParent(holders.TryGetValue(held.name, out GameObject holder) ? holder.transform : c.transform, false);
                }
        }

        /// <summary>Sets the component's array field to n blank elements, as the scene listed them (a sprite on its blank texture,
        /// as a sprite asset always has one).</summary>
        static void Fill(Component c, string field, int n)
        {
            FieldInfo f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var array = Array.CreateInstance(f.FieldType.GetElementType(), n);
            for (int i = 0; i < n; i++)
                array.SetValue(f.FieldType.GetElementType() == typeof(Sprite)
                    ? Sprite.Create(new Texture2D(128, 128) { name = field + i }, new Rect(0, 0, 128, 128), Vector2.zero)
                    : Engine.Blank(f.FieldType.GetElementType(), field + i), i);
            f.SetValue(c, array);
        }

        /// <summary>An object made only of engine parts (a blank the scene's injection made), not one the game's code set up.</summary>
        static bool IsBlank(GameObject go)
        {
            return go.name != "SceneContext" && go.transform.childCount == 0
                && go.GetComponents<Component>().All(c => c.GetType().Assembly == typeof(GameObject).Assembly);
        }

        /// <summary>A class of the game (or of the engine, by its full name) by name; a class still left out of the build is reported and skipped.</summary>
        public static Type Find(string typeName)
        {
            Type t = Game.GetType(typeName) ?? typeof(GameObject).Assembly.GetType(typeName) ?? typeof(Scenes).Assembly.GetType(typeName);
            if (t == null) Debug.LogWarning("Host: class " + typeName + " is not in the build");
            return t;
        }
    }

    /// <summary>A share icon (EachItemPrefabScript) shows its share type by its picture, the panel's sprite for the type; here its
    /// button takes the picture's name (ShareChatIcon, FaceBookIcon, WhatAppIcon), so that the player can click it by name.</summary>
    public class ShareIcon : MonoBehaviour
    {
        void Start()
        {
            Sprite picture = GetComponentInChildren<Image>().sprite;
            Button button = GetComponentInChildren<Button>();
            if (picture != null) button.name = button.gameObject.name = picture.name; // the stand-in's component keeps its own name
        }
    }
}
