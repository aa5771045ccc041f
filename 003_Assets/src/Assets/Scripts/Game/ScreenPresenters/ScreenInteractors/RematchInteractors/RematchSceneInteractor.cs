/*
 * Shows the post-game rematch screen. OnResume reads the winner ID and player profiles from the
 * navigation context, plus scores in cricket. It packs them into four RematchUserInfo records for
 * the presenter, shows the panel and raises the disconnection popup when connectivity is lost.
 * Start registers the endpoint, hides the panel and subscribes three handlers to rematch-state
 * changes. They toggle visibility, react to a found match and clean up the web socket.
 */
using System;
using System.Collections.Generic;
using TeldaLio;
using UnityEngine;
using Zenject;
using System.Linq;
using UniRx;
using static LPUnidux;

public class RematchSceneInteractor : MonoBehaviour, INavigable
{
    [Inject] private RematchScenePresenter _Presenter;
    /// <summary>
    /// Holds the same value EndPoint returns; NavigateFromShortLudoGame builds its route from this
    /// field.
    /// </summary>
    public static string REMATCH_SCENE = "rematch-scene";

    public string EndPoint()
    {
        return "rematch-scene";
    }

    public bool HistoryEnabled()
    {
        return true;
    }

    public bool IsFullscreenAndOpaque()
    {
        return false;
    }

    public void OnCreate(Dictionary<string, object> context)
    {
    }

    public void OnResume(Dictionary<string, object> context)
    {
        RematchUserInfo selfUserInfo = new RematchUserInfo();
        RematchUserInfo onlineUserInfo = new RematchUserInfo();
        RematchUserInfo RearOnlineUserInfo = new RematchUserInfo();
        RematchUserInfo RearSelfUserInfo = new RematchUserInfo();

        Texture2D selfProfilePic = FacebookLoginHandler.GetInstance().GetGlobalSelfProfilePic();
        Texture2D onlineOpponentProfilePic = FacebookLoginHandler.GetInstance().GetGlobalOnlineOpponentProfilePicHolder();

        // context must hold winnerID and the profile-data key, since the dictionary indexer throws
        // KeyNotFoundException when either is missing.
        int WinnerID = Convert.ToInt32(context["winnerID"]);
        int RematchpopUpPlayerID = -1;

        if(WinnerID == 0)
            RematchpopUpPlayerID = 1;
        else if(WinnerID == 1)
            RematchpopUpPlayerID = 0;

        object obj = context[GameSummaryUtils.SummaryStrings.KEY_PROFILE_DATA];

        // Index 0 is self and 1 the online opponent. In four-player games, 2 fills the rear online
        // record and 3 the rear self record. Scores use the same order.
        EE.PlayerProfile[] playerProfile = obj as EE.PlayerProfile[];

        if(LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET)
        {
            object WinnerScore = context[GameSummaryUtils.SummaryStrings.KEY_PLAYER_SCORES];

            Dictionary<int, Tuple<int,int>> score = WinnerScore as Dictionary<int, Tuple<int,int>>;

            // Each score is formatted as Item1/Item2, so a tuple of (45, 2) shows as 45/2.
            selfUserInfo.score = score[0].Item1.ToString()+"/"+score[0].Item2.ToString();
            onlineUserInfo.score = score[1].Item1.ToString()+"/"+score[1].Item2.ToString();

            if(LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
            {
                RearOnlineUserInfo.score =  score[2].Item1.ToString()+"/"+score[2].Item2.ToString();
                RearSelfUserInfo.score = score[3].Item1.ToString()+"/"+score[3].Item2.ToString();
            }
        }
        
        selfUserInfo.Name = playerProfile[0].name;
        onlineUserInfo.Name = playerProfile[1].name;
        Texture2D tempselfProfileImg = playerProfile[0].profileImage;
        Texture2D tempOnlineProfileImg = playerProfile[1].profileImage;
        // The opponent image from the profile data replaces the globally held opponent picture.
        FacebookLoginHandler.GetInstance().SetGlobalOnlineOpponentProfilePicHolder(tempOnlineProfileImg);
        // Sprites cover the whole texture, using its own width and height.
        selfUserInfo.ProfilePic = Utilities.GetSpriteFromTexture(tempselfProfileImg, tempselfProfileImg.width, tempselfProfileImg.height);
        onlineUserInfo.ProfilePic = Utilities.GetSpriteFromTexture(tempOnlineProfileImg, tempOnlineProfileImg.width, tempOnlineProfileImg.height);

        if(LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
        {
            RearOnlineUserInfo.Name = playerProfile[2].name;
            RearSelfUserInfo.Name = playerProfile[3].name;
            Texture2D tempRearSelfProfileImg = playerProfile[2].profileImage;
            Texture2D tempRearOnlineProfileImg = playerProfile[3].profileImage;
            RearOnlineUserInfo.ProfilePic = Utilities.GetSpriteFromTexture(tempRearSelfProfileImg, tempRearSelfProfileImg.width, tempRearSelfProfileImg.height);
            RearSelfUserInfo.ProfilePic = Utilities.GetSpriteFromTexture(tempRearOnlineProfileImg, tempRearOnlineProfileImg.width, tempRearOnlineProfileImg.height);
        }

        _Presenter.SetData(selfUserInfo, onlineUserInfo, RearOnlineUserInfo, RearSelfUserInfo, WinnerID);

        RematchActionDispatcher.ShowPanel();

        // A result of -1 shows the disconnection popup from the callback. The web-socket check
        // below can show it independently and without waiting.
        TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(isInternetAvailable =>
        {
            if(isInternetAvailable == -1)
                RematchDisconnectionPopupDisplayActions.Show();
        });

        if(!LPStore.State.InternetCheckByWebSocket.IsWebSocketActive)
        {
            RematchDisconnectionPopupDisplayActions.Show();
        }

        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();//To close in-game header exit popup.
        _Presenter.SetPause(false);
    }

    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
    }

    public void OnPause(bool safeToHide, Dictionary<string, object> context)
    {
       // OnResume sets this back to false.
       _Presenter.SetPause(true);
    }

    public bool OnBackPressed(Dictionary<string, object> context)
    {
        return true;
    }

    // Use this for initialization
    public void Start()
    {
        Router.RegisterEndpoint(this);
        // The presenter is set up only when it is not yet active, so further rematch-state changes
        // while shown skip the header hide and visibility handling. Hiding deactivates it and
        // disposes its effects.
        LPStore.Subject
            .Where(state => state.rematchState.IsStateChanged)
            .Subscribe(state =>
            {
                if(LPStore.State.rematchState.show)
                {
                   if(!_Presenter.gameObject.activeInHierarchy)
                   {
                        _Presenter.gameObject.SetActive(true);
                        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
                        _Presenter.HandleVisiblityOfRematch();
                   }

                }
                else
                {
                   _Presenter.gameObject.SetActive(false);
                   _Presenter.DiposeVfx();
                }
            });

        // Runs on every rematch-state change while matchFound is true, not only when the flag
        // flips. RematchFoundHandler can therefore run again on unrelated changes until
        // HideRematchFound clears the flag.
        LPStore.Subject
            .Where(state => state.rematchState.IsStateChanged)
            .Subscribe(state => {
                if(LPStore.State.rematchState.matchFound)
                {
                    _Presenter.RematchFoundHandler();
                }
            });

        LPStore.Subject
            .Where(state => state.rematchState.IsStateChanged)
            .Subscribe(state => {
                // After cleanup the flag is reset. That dispatch marks the state changed and
                // re-enters these handlers, but with wsCleanup false this branch is skipped.
                if(LPStore.State.rematchState.wsCleanup)
                {
                    _Presenter.CleanUpWs();
                    RematchActionDispatcher.WsCleanup(false);
                }
            });

        RematchActionDispatcher.HidePanel();
    }
}
