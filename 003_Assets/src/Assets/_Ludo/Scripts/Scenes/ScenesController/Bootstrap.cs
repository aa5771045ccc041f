/*
 * Boots the game and decides which screen the player sees first. Awake hooks up the CoMa
 * config-sync callbacks and notes whether an MMID is already stored. Start then sets stored
 * defaults, restores the language and the last session, and waits for the localization map. After
 * that it loads thirteen UI scenes additively while checking for internet and the MMID. Only when
 * all of these complete does it ask the server for the minimum version, which leads either to a
 * force-update popup or to AfterInternetAndUpdateCheck. That method resumes a game left within the
 * last hour, or picks the login, intro or choice screen, and then hides the bootstrap canvas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TeldaLio;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Android;
using static LPUnidux;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Utf8Json;
using Zenject;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Assets._Ludo.Scripts.BS;
using Assets._Ludo.Scripts.CoMa_Ludo;

public class Bootstrap : MonoBehaviour , INavigable
{ 
    /// <summary>
    /// These static subjects are replaced by new instances in every Awake. A subscriber therefore
    /// has to subscribe after Awake, or it keeps an earlier instance.
    /// </summary>
    public static Subject<bool> PauseState = null;
    public static Subject<bool> localNetworkStatus;
    /// <summary>
    /// Receives values from OnApplicationPause: true when the app pauses and false when it resumes.
    /// </summary>
    public static Subject<bool> onFocusLostListener;

    /// <summary>
    /// Set by Construct through Zenject method injection; Start's loadNext uses it for every scene
    /// load.
    /// </summary>
    private ZenjectSceneLoader _sceneLoader;
    [Inject] private RLocalizationManager _RLocalizationManager;
    private GameObject _BootstrapGameObject;

    /// <summary>
    /// Start reads these four fields from the persisted session. AfterInternetAndUpdateCheck uses
    /// them to decide whether to resume a game.
    /// </summary>
    private ModesState.Modes _lastMode;
    private ChoiceState.Choices _lastChoice;
    private PlayerSetTypeState.PlayerSetupType _lastPlayerChoice;
    /// <summary>
    /// Compared against Utilities.LocalCurrentEpochInSeconds, so the value is read as epoch
    /// seconds.
    /// </summary>
    private long _lastSessionTs;
    
    [Inject] private BootstrapViewModel _BootstrapScreen;
    
    /// <summary>
    /// Start sets the scaler's matchWidthOrHeight from the screen aspect ratio.
    /// </summary>
    [Inject(Id = "BootstrapScalar")]private CanvasScaler _scalar;
    [Inject] FacebookLoginHandler _FacebookLoginHandler;

    /// <summary>
    /// True when an MMID was already stored at Awake. It is one condition of isJustLogin in the
    /// login flow.
    /// </summary>
    bool oldUser;
    /// <summary>
    /// Chooses whether GetMMIdTaskAsObservable checks for internet before posting the MMID.
    /// </summary>
    bool MMIDTaskDone;
    /// <summary>
    /// Awake sets this static flag and nothing here clears it. Once any Bootstrap has awoken,
    /// IsBootStrapLoaded returns true for the rest of the process.
    /// </summary>
    private static bool isBootStrapLoaded;
 
    /// <summary>
    /// Passes the pause state to the ad SDK agent and publishes it on onFocusLostListener. This
    /// relies on Awake having already created that subject.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        IronSource.Agent.onApplicationPause(pauseStatus);
        if (pauseStatus == true)
        {
            Debug.Log("BOOTSTRAP: OnPause Called");
            onFocusLostListener.OnNext(true);
        }
        else
        {
            Debug.Log("BOOTSTRAP: OnResume Called");
            onFocusLostListener.OnNext(false);
        }
    }   

    [Inject]
    void Construct(ZenjectSceneLoader loader)
    {
        this._sceneLoader = loader;
    }

    private void Awake()
    {
        MiviVo.Error("BOOTSTRAP AWAKE");
        MiviVo.SetLogLevel(MMLOGLEVEL.VERBOSE);
        // Stops the screen from dimming during boot and for the rest of the session.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Removing each handler before adding it keeps this instance from being registered twice
        // on the static OnComaDone delegate. Both handlers run every time OnComaDone is invoked.
        MMWrapperBS.OnComaDone -= OnComaDone;
        MMWrapperBS.OnComaDone += OnComaDone;
        MMWrapperBS.OnComaDone -= SetDiwaliObjects;
        MMWrapperBS.OnComaDone += SetDiwaliObjects;
        
        isBootStrapLoaded = true;
        // A null MMID marks a first install. GetMMIdTaskAsObservable must then confirm internet
        // before posting, and the user is not treated as old in the login flow. Both branches set
        // the short-ludo eligibility key to true.
        if (PersistentDB.getInstance().GetMMId() == null)
        {
            MMIDTaskDone = false;
            oldUser = false;
            PersistentDB.getInstance().Set("eligible-for-short-ludo", true, true);
        }
        else
        {
            MMIDTaskDone = true;
            oldUser = true;
            PersistentDB.getInstance().Set("eligible-for-short-ludo", true, true);

        }
        PauseState = new Subject<bool>();
        onFocusLostListener = new Subject<bool>();
        localNetworkStatus = new Subject<bool>();
        // Assigned with = so it replaces any earlier progress handler. The retry below passes this
        // same delegate back to TriggerComaSync, so reports from a retried sync also arrive here.
        MMWrapperBS.OnComaProgress = delegate(CoMaLoadOperation x)
        {
            var _comaClient = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance());
            var status = x.ComaSyncStatus();
            // Reports whose status is still Progress are ignored. Only a finished status, success
            // or failure, is acted on.
            if (status != CoMaSyncStatus.Progress)
            {
                // The in-memory sync starts in three cases: the sync reports an update, no retries
                // remain, or the status is Success. The stored count defaults to -1, so a missing
                // key counts as no retries. Trace: update false, Failed, retries 1 gives no sync
                // here; the failure branch stores 0 and retries. On the next failure the count
                // reads 0, so the sync proceeds with whatever values the client holds.
                if (x.GetComaUpdateStatus() || (!x.GetComaUpdateStatus() && PersistentDB.getInstance().Get<int>(MMWrapperBS.COMARETRIES, -1, false) <= 0) || (!x.GetComaUpdateStatus() && status==CoMaSyncStatus.Success))
                {
                    // IsInMemSyncInProgress is set here and never cleared. Later finished reports,
                    // such as those during asset download, do not start a second in-memory sync.
                    if (!MMWrapperBS.IsInMemSyncInProgress)
                    {
                        MiviVo.Info("robin, completion is reached in coma sync ..");
                        MMWrapperBS.IsInMemSyncInProgress = true;
                        MiviVo.Info("Time taken for coma sync " + TimeManager.Instance.GetTimerDiff("profiling-coma"));
                        // Runs the durable sync over every value the client holds. Its callback
                        // overwrites the in-memory values, marks CoMa ready and invokes
                        // OnComaDone, which runs LogComaSynchDone and SetDiwaliObjects for this
                        // instance.
                        ComaInMemDB.getInstance().triggerInMemConfigDurableSync(_comaClient.GetAll(), () =>
                        {
                            MiviVo.Debug("Trigger in mem sync from oncomaprogress is completed");
                            MiviVo.Info(" Time taken for in memory coma sync " + TimeManager.Instance.GetTimerDiff("profiling-coma"));
                            ComaInMemOverwriter.UpdateInMem();
                            MiviVo.Info(" time taken for updating in memory coma " + TimeManager.Instance.GetTimerDiff("profiling-coma"));
                            MMWrapperBS.IsComaReady = true;
                            MMWrapperBS.OnComaDone();

                        });
                    }
                }


                // Asset handling is decided separately from the in-memory sync above, within the
                // same callback.
                if (status == CoMaSyncStatus.Success)
                {
                    MiviVo.Debug("download : coma sync done true and Coma Sync Status is successful");
                    if (x.NeedToDownloadAssets())
                    {
                      
                        MiviVo.Debug ("download :There is a need to download assets");
                        var assetDownloadStatus = x.AssetDownloadStatus();
                        // The asset download is started only while its status reads Progress. Both
                        // Success and Failed stop the CoMa progress reporting.
                        if (assetDownloadStatus  == CoMaAssetDownloadStatus.Progress )
                        {
                            _comaClient.StartAssetDownload();
                        }
                        MiviVo.Info (
                            "download :Asset download in progress , Progress being " + x.GetDownloadProgress()
                        );
                        if (assetDownloadStatus == CoMaAssetDownloadStatus.Success)
                        {
                            MiviVo.Info("download :AssetDownload is Done and assetDownloadStatus is successful");
                            _comaClient.StopComaProgress();
                        }
                        else if (assetDownloadStatus == CoMaAssetDownloadStatus.Failed)
                        {
                            MiviVo.Info("download :Asset download completed and status is failed");
                            _comaClient.StopComaProgress();
                        }
                    }
                    else
                    {
                        MiviVo.Info("download :no need of asset bundle download, coma has been applied " );
                        _comaClient.StopComaProgress();
                    }
                }
                else if (status == CoMaSyncStatus.Failed)
                {
                    MiviVo.Error("download :coma sync done true and Coma Sync Status is failed");
                    _comaClient.StopComaProgress();
                    if (!x.GetComaUpdateStatus())
                    {
                        MiviVo.Error("getComaUpdatesStatus: false");
                        var retriesLeft = PersistentDB.getInstance().Get<int>(
                            MMWrapperBS.COMARETRIES,
                            -1,
                            false
                        );
                        MiviVo.Error("retries: " + retriesLeft);
                        if (retriesLeft > 0)
                        {
                            MiviVo.Error("TriggerComaSync retrying");
                            PersistentDB.getInstance().Set(
                                MMWrapperBS.COMARETRIES, retriesLeft - 1, false
                            );
                            CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).TriggerComaSync(
                                2000,
                                MMWrapperBS.OnComaProgress
                            );
                        }
                    }
                }
            }
        };


        // These two handlers finish the same way as the in-memory path above: overwrite in memory,
        // mark ready, invoke OnComaDone. Neither triggers a durable sync itself.
        MMWrapperBS.OnPostMMIDTimeboxFailedAndComaInMemSyncd = () =>{   
            MiviVo.Debug("Trigger in mem sync from oncomaprogress is completed after Post MMID failed");
            ComaInMemOverwriter.UpdateInMem();
            MiviVo.Info("Time required for in memory sync because mmid failed" + TimeManager.Instance.GetTimerDiff("profiling-coma"));
            MMWrapperBS.IsComaReady = true;
            MMWrapperBS.OnComaDone();
        };
        
        MMWrapperBS.OnDontSyncComaFlagAndComaInMemSyncd = () =>{   
            MiviVo.Debug("Trigger in mem sync from oncomaprogress is completed");
            MiviVo.Error(" Time taken for in memory coma sync ", TimeManager.Instance.GetTimerDiff ("profiling-coma"));
            ComaInMemOverwriter.UpdateInMem();
            MiviVo.Error("Time taken for in memory overwrite ", TimeManager.Instance.GetTimerDiff ("profiling-coma"));
            MMWrapperBS.IsComaReady = true;
            MMWrapperBS.OnComaDone();
        };
            
        // Log, warning and assert messages carry full stack traces.
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.Full);
        Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.Full);
        Application.SetStackTraceLogType(LogType.Assert, StackTraceLogType.Full);

        // Only one touch is handled at a time throughout the game.
        Input.multiTouchEnabled = false;

        // The progress bar starts empty, at 0%.
        SetUpProgress(0);
    }

    void InitialiseAdManager()
    {
        MMAdManager.Instance.Initialize();
    }
	
    void SetDebugModeForIronSource(bool value)
    {
        MMAdManager.Instance.SetDebugModeForIronSource(value);
        
    }

/// <summary>
/// Added to OnComaDone in Awake, so it logs once for every invocation of that delegate.
/// </summary>
private void OnComaDone()
    {
        LudoLogger.LogComaSynchDone();
    }
    public static bool IsBootStrapLoaded()
    {
        return isBootStrapLoaded;
    }
    /// <summary>
    /// The connectivity check starts as soon as this method runs, because the DoOnSubscribe chain
    /// is subscribed right away. The subject completes only when internet is found. Without
    /// internet it never completes, so Start's WhenAll never fires, and after one second the exit
    /// popup is enabled instead.
    /// </summary>
    private IObservable<Unit> RestartIfNoInternet()
    {
        MiviVo.Error("RESTART IF NO INTERNET");
        Subject<Unit> InternetAvailable = new Subject<Unit>(); 
        InternetAvailable.DoOnSubscribe(() =>
        {
            TestConnectivityManager.getInstance (UniversalStaticConfiguration.getInstance ()).InternetCheck (
                isInternetAvailable =>
                {
                    // InternetCheck reports -1 when there is no internet; any other value counts
                    // as connected.
                    if (isInternetAvailable != -1)
                    {
                        MiviVo.Error("NET AVAILABLE");
                        InternetAvailable.OnCompleted();
                        
                    }
                    else
                    {
                        MiviVo.Error("NET NOT AVAILABLE");
                        Observable.Timer(TimeSpan.FromSeconds(1)).Do(_ =>
                        {
                            ExitGamePopupStatus.EnableExitGamePopup();
                            return;
                        }).Subscribe();
                    }
                }
            );
        }).Subscribe();
        // A Subject that has already completed still signals completion to later subscribers.
        // Start can therefore subscribe after the check has finished.
        return InternetAvailable.AsObservable();
    }
    
    /// <summary>
    /// Completes once PostMMIDAndSecretLoaded calls back with the MMID and secret. For a new
    /// install it first logs the first-open event and needs internet. Without internet the exit
    /// popup appears after one second and the subject never completes, which stalls Start's
    /// WhenAll. An existing user waits for the callback without any internet check.
    /// </summary>
    private IObservable<Unit> GetMMIdTaskAsObservable()
    {
        Subject<Unit> MyTask = new Subject<Unit>(); 
        MyTask.DoOnSubscribe(() =>
        {
       
            if (!MMIDTaskDone)
            {
                LPAppsFlyerAnalytics.GetInstance().SafeLogEvents(LPAppsFlyerAnalytics.AF_FIRST_OPEN_EVENT, new Dictionary<string, string>());
                TestConnectivityManager.getInstance (UniversalStaticConfiguration.getInstance ()).InternetCheck (
                    isInternetAvailable =>
                    {
                        if (isInternetAvailable != -1)
                        {
                            MMAadharClient.getInstance (UniversalStaticConfiguration.getInstance ()).PostMMIDAndSecretLoaded (
                                (mmid, mmsecret) =>
                                {
                                    MiviVo.Error("ONLY ON NEW INSTALL,NET AVAILABLE");
                                    MyTask.OnCompleted();
                                    LudoLogger.LogMMIDSeceretReceived("BootStrap::GetMMIdTaskAsObservable::1");
                                }
                            );
                        }
                        else
                        {
                            MiviVo.Error("ONLY ON NEW INSTALL,NO NET AVAILABLE");
                            Observable.Timer(TimeSpan.FromSeconds(1)).Do(_ =>
                            {
                                ExitGamePopupStatus.EnableExitGamePopup();
                                return;
                            }).Subscribe();
                        }
                    }
                );
            }
            else
            {
                MMAadharClient.getInstance (UniversalStaticConfiguration.getInstance ()).PostMMIDAndSecretLoaded (
                    (mmid, mmsecret) =>
                    {
                        MiviVo.Error("SUBSEQUENT INSTALLS");
                        MyTask.OnCompleted();
                        LudoLogger.LogMMIDSeceretReceived("BootStrap::GetMMIdTaskAsObservable::2");
                    }
                );
            }
        }).Subscribe();
        return MyTask.AsObservable();
    }
    

    /// <summary>
    /// Runs only after every boot task has completed. It posts to the version endpoint for the
    /// stored game name. A null response, or any status other than 200, shows the exit popup after
    /// one second and leaves the subject incomplete.
    /// </summary>
    private IObservable<Unit> CheckForAppUpdate()
    {
        MiviVo.Error("CHECKING FOR UPDATE");
        Subject<Unit> UpdateRequired = new Subject<Unit>(); 
        UpdateRequired.DoOnSubscribe(() =>
        {
            NetworkRequests.MakeRequestPOSTRaw(
                UniversalStaticConfiguration.getInstance().getBaseUrl() + "/version/" + PersistentDB.getInstance().GetGameName(),
                new Dictionary<string, object>(),
                response =>
                {
                    if (response == null || response.StatusCode != 200) //NO NETWORK
                    {
                        MiviVo.Error("NET NOT AVAILABLE");
                        Observable.Timer(TimeSpan.FromSeconds(1)).Do(_ =>
                        {
                            ExitGamePopupStatus.EnableExitGamePopup();
                            return;
                        }).Subscribe();
                    }
                    else if (response.StatusCode == 200)
                    {
                        // Both versions are reduced to their major numbers before comparing. A
                        // current major of 3 against a minimum of 4 forces an update; 4 against 4
                        // lets boot continue.
                        var min_version = CommonUtilities.GetMajorVersionFromBuildVersion(response.DataAsText);
                        var current_version = CommonUtilities.GetMajorVersionFromBuildVersion(Application.version);
                        if (current_version < min_version)
                        {
                            MiviVo.Warning (
                                "Your current version is ", current_version, " and min supported version is ",
                                min_version, " .. please update your app"
                            );
                            // Writes the same key format that ForceUpdateKey builds.
                            PersistentDB.getInstance()
                                .Set("should_force_update-" + Application.version, true, false);
                            MiviVo.Error("FORCE UPDATE - TRUE");
                            // Navigation to the force-update popup waits one second. The subject
                            // completes immediately, because reaching this point already shows
                            // there is a connection.
                            Observable.Timer(TimeSpan.FromSeconds(1)).DoOnCompleted(
                                () => { this.LoadForceUpdateScene(); }
                            ).Subscribe();
                            UpdateRequired
                                .OnCompleted(); //since update required mean there is data connection so endging here
                            return;
                        }
                        else
                        {
                            // The normal route: boot continues into session resume or the login
                            // flow, then the subject completes.
                            AfterInternetAndUpdateCheck();
                            UpdateRequired.OnCompleted(); //end of bootstrap
                        }
                    }
                    else
                    {
                        MiviVo.Error("NET NOT AVAILABLE");
                        Observable.Timer(TimeSpan.FromSeconds(1)).Do(_ =>
                        {
                            ExitGamePopupStatus.EnableExitGamePopup();
                            return;
                        }).Subscribe();
                        return;
                    }
                }, 1000
            );
        }).Subscribe();
        
        return UpdateRequired.AsObservable();
    }
    
    void Start()
    {
        MiviVo.Error("BOOTSTRAP START");
        
        //always please initialize analytics service ready before any event call. Any reorder might break event logging.
        AnalyticsInstaller.Install();
  

        // Registers a callback that sets the attribution customer ID once the MMID is available. A
        // thrown exception is logged and boot continues.
        MMAadharClient.getInstance (UniversalStaticConfiguration.getInstance ()).PostMMIDAndSecretLoaded ((mmid, mmsecret) =>
        {
            try
            {
                AppsFlyer.setCustomerUserID(mmid);
                MiviVo.Warning("AppsFlyer::setCustomerUserID - " + mmid);
            }
            catch (Exception e)
            {
                MiviVo.Error(e.Message, " :: Apps flyer set user id failed");
            }
        }
        );
		
		// Records the splash step in the analytics sequence.
		AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.SPLASH);

        // These counters are seeded with zero only when missing, so existing counts survive every
        // launch.
        if (!PersistentDB.getInstance().Has("total_bot_games")) {
            PersistentDB.getInstance().Set("total_bot_games", 0, true);
        }
        if (!PersistentDB.getInstance().Has(AnalyticsConstant.Keys.PDB_TOTAL_ONLINE_GAMES)) {
            PersistentDB.getInstance().Set(AnalyticsConstant.Keys.PDB_TOTAL_ONLINE_GAMES, 0, true);
        }
        
        // With no stored language, English is set in both localization managers. Otherwise the
        // stored key is passed to the R manager and mapped to a Language enum for
        // LocalizationManager.
        if (!PersistentDB.getInstance().Has("RLanguageKey")) {
            _RLocalizationManager.SetActiveLanguage("lang_eng");
            LocalizationManager.SetLanguage(Language.lang_eng);
        }
        else
        {
            string key = PersistentDB.getInstance().Get("RLanguageKey", "lang_eng", true);
            _RLocalizationManager.SetActiveLanguage(key);
            Language lang = LocalisationCOMAMapUtils.GetSelectedLanguageEnum(key);
            LocalizationManager.SetLanguage(lang);        
        }

        // The experiment flags default to enabled only when absent, so any stored value is kept.
        if (!PersistentDB.getInstance().Has(HardCodedExperiments.SMART_BOT))
        {
            PersistentDB.getInstance().Set(HardCodedExperiments.SMART_BOT, HardCodedExperiments.Values.SMART_BOT_ENABLE, true);
        }
        
        if (!PersistentDB.getInstance().Has(HardCodedExperiments.DICE_BIAS))
        {
            PersistentDB.getInstance().Set(HardCodedExperiments.DICE_BIAS, HardCodedExperiments.Values.DICE_BIAS_ENABLE, true);
        }
        
        // The last session is read now. These fields keep the values even after
        // AfterInternetAndUpdateCheck may clear the stored session.
        _lastChoice = PersistentSessionManager.getInstance().GetLastChoice();
        _lastPlayerChoice = PersistentSessionManager.getInstance().GetLastPlayerChoice();
        _lastMode = PersistentSessionManager.getInstance().GetLastMode();
        _lastSessionTs = PersistentSessionManager.getInstance().GetLastSessionTs();
        
        //save tracking data
        AnalyticsState.getInstance()._CurrentMode = _lastMode;
        AnalyticsState.getInstance()._CurrentChoice = _lastChoice;
        AnalyticsState.getInstance()._CurrentChoiceDetail = _lastPlayerChoice;
        
        float width = Screen.width;
        float height = Screen.height;
        // Example: 1080x1920 gives 0.5625, below 0.57, so the scaler matches width (0). 1080x1800
        // gives 0.6, so it matches height (1). Exactly 0.57 takes the first branch.
        float aspectRatio = width / height;
        if (aspectRatio >= 0.57f)
        {
            _scalar.matchWidthOrHeight = 1;
        }
        else if (aspectRatio <= 0.57f)
        {
            _scalar.matchWidthOrHeight = 0;
        }
        
        // Registers this object as the "home" endpoint. OnCreate and OnResume reactivate the
        // GameObject captured on the next line.
        Router.RegisterEndpoint(this);
        _BootstrapGameObject = this.gameObject;

        // Running total of scene weights, shown by SetUpProgress.
        var overallprogress = 0;

        // A curried loader. The outer call fixes the scene name and its weight. The inner call
        // ignores its AsyncOperation argument and loads the scene additively as a child. When the
        // load reports, the weight is added to overallprogress, ShowProgress is dispatched with
        // this scene's weight alone, and the bar is redrawn with the total.
        Func<string, int, Func<AsyncOperation, IObservable<AsyncOperation>>> loadNext = (sceneToLoad, progressToTrigger) =>
        {
            return asyncOperation =>
            {
                return this._sceneLoader.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive, container => { }, LoadSceneRelationship.Child)
                    .AsObservable().Do(_ =>
                    {
                        MiviVo.Debug(sceneToLoad + " loaded");
                        var showProgress = new ShowProgress.Action();
                        overallprogress += progressToTrigger;
                        showProgress.ProgressPercent = progressToTrigger;
                        LPStore.Dispatch(showProgress);
                        SetUpProgress(overallprogress);
                    });
            };
        };

        
        // Boot waits for the localization map. Only a parsed map continues; with false, nothing
        // further is started from here.
        _RLocalizationManager.OnLocalizationLangMapInitialize.Do(parsed =>
        {
            if (parsed)
            {
                InitialiseAdManager();
                this.SetDebugModeForIronSource(false);
                
                
                // The scene weights sum to 95 (10+5+10+5+10+10+10+10+5+5+5+5+5), so the bar stops
                // at 95% once all thirteen scenes load. The outer WhenAll also needs the internet
                // and MMID subjects to complete before the update check runs.
                Observable.WhenAll(RestartIfNoInternet(), GetMMIdTaskAsObservable(), Observable.WhenAll(new List<IObservable<AsyncOperation>>{
                        loadNext("FbLoginScene", 10)(new AsyncOperation()),
                        loadNext("IntroScene", 5)(new AsyncOperation()),
                        loadNext("NewChoiceScene", 10)(new AsyncOperation()),
                        loadNext("NewModeScene", 5)(new AsyncOperation()),
                        loadNext("RuleScene", 10)(new AsyncOperation()),
                        loadNext("GameSummaryScene", 10)(new AsyncOperation()),
                        loadNext("HeaderScene", 10)(new AsyncOperation()),
                        loadNext("InGameheaderScene", 10)(new AsyncOperation()),
                        loadNext("DisconnectionScene", 5)(new AsyncOperation()),
                        loadNext("WrongCodeScene", 5)(new AsyncOperation()),
                        loadNext("Loadingscene", 5)(new AsyncOperation()),
                        loadNext("SoftLoaderScene", 5)(new AsyncOperation()),
                        loadNext("RematchScene", 5)(new AsyncOperation())
                }).AsUnitObservable()).DoOnCompleted(() =>
                {
                        // A zero-length timer moves the update check out of this completion
                        // callback.
                        Observable.Timer(TimeSpan.FromSeconds(0)).DoOnCompleted(() =>
                        {
                            CheckForAppUpdate().Subscribe();
                        }).Subscribe();
                  
                    Debug.Log("All scenes loaded");
                    
                }).Subscribe();
            }
        }).Subscribe();
    }

    private void AfterInternetAndUpdateCheck()
    {
        // Caps rendering at 60 frames per second once boot is through.
        Application.targetFrameRate = 60;
        CoinHudActions.UpdateCoin(PersistentWalletManager.getInstance().GetCurrency(Currency.COIN));
        // The wallet is fetched only when online. Nothing waits for it, so navigation below goes
        // ahead at once.
        TestConnectivityManager.getInstance (UniversalStaticConfiguration.getInstance ()).InternetCheck (
            isInternetAvailable =>
            {
                if (isInternetAvailable != -1)
                {
                    Debug.Log("trying to get the wallet details");
                    WalletTaskTrigger.GetWallet(() => { });
                }
            }
        );
        
        
        // A session ended within the last 3600 seconds is eligible for resume. Example: last
        // timestamp 1000 and now 4500 gives 4500 <= 4600, so it resumes. At 4601 the login flow
        // runs instead.
        if (Utilities.LocalCurrentEpochInSeconds() <= _lastSessionTs + 3600L)
        {
            // All three stored values must be set. If any is NONE, neither the resume nor the
            // login flow is started from this method.
            if (_lastMode != ModesState.Modes.NONE && _lastChoice != ChoiceState.Choices.NONE && _lastPlayerChoice != PlayerSetTypeState.PlayerSetupType.NONE) {
                TestConnectivityManager.getInstance (UniversalStaticConfiguration.getInstance ()).InternetCheck (
                    isInternetAvailable =>
                    {
                        // When online, the stored mode, choice and player setup are dispatched to
                        // the store, auto play is turned on and the route is picked by mode. Only
                        // the four listed modes navigate. When offline, the online-resume display
                        // is shown instead.
                        if (isInternetAvailable != -1)
                        {
                            NewGameResume.SetShouldOnlineResume(true);
                        
                            SetGameRule.Action action = new SetGameRule.Action ();
                            action.SelectedRule = _lastMode;
                            LPStore.Dispatch (action);

                            SetGameMode.Action modeaction = new SetGameMode.Action ();
                            modeaction.SelectedMode = _lastMode;
                            LPStore.Dispatch (modeaction);

                            SetGameChoice.Action action1 = new SetGameChoice.Action ();
                            action1.SelectedChoice = _lastChoice;
                            LPStore.Dispatch (action1);

                            NewSetPlayerSetupType.Action action2 = new NewSetPlayerSetupType.Action ();
                            action2.PlayerSetupType = _lastPlayerChoice;
                            LPStore.Dispatch (action2);
                            
                            NewGameResume.SetIsAutoPlayOn(true);

                            if (_lastMode == ModesState.Modes.CLASSIC) {
                                Router.NavigateTo ("/game", new Dictionary<string, object> ());
                            }
                            else if(_lastMode == ModesState.Modes.SHORT){
                                Router.NavigateTo ("/short-ludo-game", new Dictionary<string, object> ());
                            } else if (_lastMode == ModesState.Modes.CRICKET) {
                                Router.NavigateTo ("/cricket-game", new Dictionary<string, object> ());
                            } else if (_lastMode == ModesState.Modes.TREASURE) {
                                Router.NavigateTo ("/treasure-game", new Dictionary<string, object> ());
                            }
                        }
                        else
                        {
                            MiviVo.Error("ONLY ON NEW INSTALL 2");
                            OnlineGameResumeDisplayActions.Show();    
                        }
                    }
                );
            }
        }
        else
        {
                  
            // When the FTUE kill switch is on, every first-time step is marked complete before the
            // login flow reads those flags.
            if (CoMaClient.getInstance(UniversalStaticConfiguration.getInstance())
                .Get<bool>(ConfigSettings.KILL_SWITCH_FOR_FTUE,string.Empty, false ))
            {
                PersistentDB.getInstance().Set(ConfigSettings.FIRST_TIME_INTRO_COMPLETE, true, true);
                PersistentDB.getInstance().Set(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, true, true);
                PersistentDB.getInstance().Set(ConfigSettings.AUDIO_CHAT_PERMISSION_POPUP_ON, true, true);
                PersistentDB.getInstance().Set(ConfigSettings.FTUE_GAME_COMPLETE, true, true);
                PersistentDB.getInstance().Set(ConfigSettings.FTUE_GAME_FAILED, true, true);
            }
                
            //FB LOGIN
            bool isJustLogin = oldUser == true && _FacebookLoginHandler.CheckForJustLogin() && !PersistentDB.getInstance().Has(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE);
            bool fbLoginComplete = PersistentDB.getInstance().Get(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, false);
            
            // Read before the just-login branch writes the intro flag, so the callback still sees
            // the value that was stored beforehand.
            bool firstTimeIntro = PersistentDB.getInstance().Get(ConfigSettings.FIRST_TIME_INTRO_COMPLETE, false);
            
            // Once login is confirmed: with the intro done, go to choice selection and mark
            // matchmaking complete; otherwise go to the intro and mark matchmaking incomplete.
            var callback = new Action(() =>
            { 
                if (firstTimeIntro)
                {
                    Router.NavigateTo("/new-choice-selection",  new Dictionary<string, object>());
                    PersistentDB.getInstance().Set(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, true, true);
                }
                else
                {
                    Router.NavigateTo("/Intro",  new Dictionary<string, object>());
                    PersistentDB.getInstance().Set(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, false, true);
                }
            });

            // On no login: marks login incomplete, sets the first-login key and opens the login
            // screen.
            var onFalse = new Action(() =>
            {
                PersistentDB.getInstance().Set(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, false, true);
                PersistentDB.getInstance().Set(FacebookLoginHandler.FIRST_LOGIN_KEYS, true, true);
                Router.NavigateTo("/fblogin",  new Dictionary<string, object>());
            });
            
            // Three routes: a just-login marks FTUE steps done and then checks status; an
            // incomplete login goes straight to the login screen; otherwise the status check
            // decides between callback and onFalse.
            if (isJustLogin)
            {
                PersistentDB.getInstance().Set(ConfigSettings.FIRST_TIME_INTRO_COMPLETE, true, true);
                PersistentDB.getInstance().Set(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, true, true);
                PersistentDB.getInstance().Set(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, true, true);   
                PersistentDB.getInstance().Set(ConfigSettings.FTUE_GAME_COMPLETE, true, true);
                PersistentDB.getInstance().Set(ConfigSettings.FTUE_GAME_FAILED, true, true);
                _FacebookLoginHandler.CheckLoginStatus(callback, onFalse);
            } else if (!fbLoginComplete)
            {
                onFalse();
            } else
            {
                _FacebookLoginHandler.CheckLoginStatus(callback, onFalse);
            }

            // Only this path clears the stored last session; the resume path above leaves it.
            PersistenceManagement.ClearLastSessionData();
        }
        
        // Both paths end by hiding the bootstrap canvas and recording the two launch events, in
        // this order.
        _BootstrapScreen._Canvas.SetActive(false);
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.JUST_BEFORE_GAME_LAUNCH);        
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_LAUNCH);

    }

    public void PinSrDebuggerOptions()
    {
        
    }

    /// <summary>
    /// Builds a navigation context holding the force-update flag and a callback that forwards to
    /// ForceUpdateManager.TriggerOnUpdateButtonClicked. A zero-length timer then routes to the
    /// force-update popup.
    /// </summary>
    public void LoadForceUpdateScene()
    {
        MiviVo.Error("FORCE UPDATE CHAIN CALLED");
        var _forceUpdateManager = ForceUpdateManager.getInstance(UniversalStaticConfiguration.getInstance());
        
        var OnForceUpdateLoginCallback =  new Action(() =>
        {
            _forceUpdateManager.TriggerOnUpdateButtonClicked();
        });

        var forceUpdateContext = new Dictionary<string, object>()
        {
            {"should-force-update", true},
            {"on-force-update", OnForceUpdateLoginCallback}
        };
        
        Observable.Timer(TimeSpan.FromSeconds(0)).DoOnCompleted(() =>
        {
            MiviVo.Error("NAVIGATING TO FORCE UPDATE LOGIN");
            Router.NavigateTo("./force-update-popup", forceUpdateContext);
        }).Subscribe();
    }

    /// <summary>
    /// Returns the key format that CheckForAppUpdate writes its force-update flag under, tied to
    /// the running version.
    /// </summary>
    private static string ForceUpdateKey()
    {
        return "should_force_update-" + Application.version;
    }

    /// <summary>
    /// The bar width is 6.29 per percent at a fixed height of 41. For example, 50 gives 314.5, and
    /// 95 gives 597.55 with the text "95%".
    /// </summary>
    private void SetUpProgress(float percentValue)
    {
        _BootstrapScreen._ProgressBarPercent.rectTransform.sizeDelta = new Vector2(6.29f*percentValue, 41);
        _BootstrapScreen._ProgressText.text = percentValue + "%";
    }
    
    /// <summary>
    /// Runs on every OnComaDone, showing or hiding the festive objects from the current
    /// diwali_active config value.
    /// </summary>
    void SetDiwaliObjects()
    {
        var diwaliActive = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance())
            .Get<bool>("diwali_active");
        if (diwaliActive)
        {
            _BootstrapScreen._DiwaliObjects.gameObject.SetActive(true);
        }
        else
        {
            _BootstrapScreen._DiwaliObjects.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Escape, Android's back key, goes to Router.OnBackPressed. The back-stack entry at the
    /// current index is logged before and after the call.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyUp (KeyCode.Escape))
        {
            Debug.Log ("current scene before backpress:" + NavigationManager._Instance._BackStack [NavigationManager._Instance._BackStackIndex].url);
            Router.OnBackPressed ();
            Debug.Log ("current scene after backpress:" + NavigationManager._Instance._BackStack [NavigationManager._Instance._BackStackIndex].url);
        }
    }

    /// <summary>
    /// The Router knows this screen as "home"; it keeps history and is drawn fullscreen and opaque.
    /// </summary>
    public string EndPoint()
    {
        return "home";
    }

    public bool HistoryEnabled()
    {
        return true;
    }

    public bool IsFullscreenAndOpaque()
    {
        return true;
    }

    /// <summary>
    /// OnCreate and OnResume both reactivate the root GameObject that Start captured.
    /// </summary>
    public void OnCreate(Dictionary<string, object> context)
    {
        Debug.LogError("On Create mode choice screen");
        this._BootstrapGameObject.SetActive(true);

    }

    public void OnResume(Dictionary<string, object> context)
    {
        Debug.LogError("On Resume mode choice screen");
        this._BootstrapGameObject.SetActive(true);
    }

    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
    }

    public void OnPause(bool safeToHide, Dictionary<string, object> context)
    {
    }

    /// <summary>
    /// Returns true for every context.
    /// </summary>
    public bool OnBackPressed(Dictionary<string, object> context)
    {
        return true;
    }

    /// <summary>
    /// Ends on its first step, so preparation takes no frames.
    /// </summary>
    public IEnumerator OnPrepare(Dictionary<string, object> context, Action<bool> onCompleteCallback)
    {
        yield break;
    }
}
