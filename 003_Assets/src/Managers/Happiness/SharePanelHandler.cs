/*
 * Builds the share panel's row of share icons from remotely read settings, and tracks talk-time
 * checkpoints for a power-user share prompt. Initialize runs through Zenject's IInitializable. It
 * subscribes InitShareFunc to MMWrapperBS.OnComaDone and publishes the instance through
 * GetInstance. When that event fires, ReadComaForShare copies the texts, image URL, refresh index,
 * reward and checkpoint list into fields. Configure then orders the entries and gets the share
 * image from PersistentDB or over HTTP. It fills the panel with one icon per entry, and each
 * icon's click runs the matching Share method. Configure and the checkpoint lookups read fields
 * and lists that only ReadComaForShare fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using TeldaLio;
using UIStateHorizontalScrollView;
using UnityEngine;
using Zenject;

public class SharePanelHandler : IInitializable
{
    /// <summary>
    /// Set in InitShareFunc rather than at construction, so it stays null until OnComaDone has
    /// fired.
    /// </summary>
    private CoMaClient _cm;

    /// <summary>
    /// Share entries in display order. ReadComaForShare appends three entries, and each Configure
    /// call reorders the list in place.
    /// </summary>
    private List<EachShareIntentInfo> listOfShare;
    private const int IMG_WIDTH = 512;
    private const int IMG_HEIGHT = 512;
    private static SharePanelHandler _instance;

    private string whatsappShareText;
    private string sharechatShareText;
    private string facebookShareText;
    private string shareImageURL;
    private string shareBranchURL;
    /// <summary>
    /// When this differs from the index stored under SHARE_DOWNLOADED_REFRESH_INDEX_KEY, Configure
    /// downloads the image again instead of using the cached PNG.
    /// </summary>
    private long shareRefreshIndex;
    private long reward;
    private string hintText;
    private string sharePopUpTitle;
    private string sharePopupBody;
    private bool shouldEnableFeature;
    /// <summary>
    /// Holds the stored index read at the start of Configure, before the success callback
    /// overwrites the stored value; it is -1 until the first Configure.
    /// </summary>
    private long current_refresh_index = -1;
    /// <summary>
    /// Mirrors the persisted LAST_CHECKPOINT_REACHED value; SetLastChekPointReached updates it and
    /// GetLastCheckPOint reloads it.
    /// </summary>
    private long _lastCheckPoint = -1;

    private static string SHARE_TEXT_KEY = "share_text";
    private static string SHARE_IMAGE_URL_KEY = "share_image_url";
    private static string SHARE_BRANCH_URL_KEY = "share_branch_url";
    private static string SHARE_REFRESH_INDEX = "share_refresh_index";
    private static string SHARE_REWARDS = "rewards";
    private static string SHARE_HINT_TEXT = "hint_text";
    private static string SHARE_TAG = "share_config";
    private static string SHARE_POPUP_TITLE = "share_popup_title";
    private static string SHARE_POPUP_BODY = "share_popup_body";
    public static string SHARE_POPUP_TAG = "share_popup";

    private static string SHARE_DOWNLOADED_REFRESH_INDEX_KEY = "share_downloaded_refresh_index";
    private static string SHARE_DOWNLOADED_IMAGE = "share_downloaded_image";

    public static string SHARE_PANEL_POWER_USER_SHOWN = "share_panel_power_user_shown";
    public static string SHARE_PANEL_POWER_USER = "share_panel_power_user";
    public static string SHARE_PANEL_HINT_TEXT_POPUP = "share";

    public static string SHARE_SHOULD_ENABLE_FEATURE = "share_should_enable_feature";
    public static string SHARE_POPUP_TRIGGER_LEVEL = "share_popup_trigger_level";

    public static string LAST_CHECKPOINT_REACHED = "last_checkpoint_reached";

    public static string DEFAULT_IMAGE_NAME = "share_default";


    /// <summary>
    /// Filled in ReadComaForShare with a fallback of 60 and 180; GetOneChekPointBelow relies on the
    /// order of this list.
    /// </summary>
    List<long> talktimeCheckpoints;
    private List<PowerUserCheckPointInfo> _powerUserCheckPointInfoList;

    public static SharePanelHandler GetInstance() {
        return _instance;
    }

    public void Initialize() {
        // Removing the handler before adding it means a second Initialize does not subscribe
        // InitShareFunc twice. A double subscription would run ReadComaForShare twice per event
        // and append a second set of entries.
        MMWrapperBS.OnComaDone -= InitShareFunc;
        MMWrapperBS.OnComaDone += InitShareFunc;
        listOfShare = new List<EachShareIntentInfo>();

        _powerUserCheckPointInfoList = new List<PowerUserCheckPointInfo> ();
        // GetInstance returns the most recently initialized handler, and null before any
        // Initialize has run.
        _instance = this;
    }

    private void InitShareFunc() {
        _cm = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance());

        ReadComaForShare();
    }

    /// <summary>
    /// Maps a share type to the method its icon runs on click; ShareTypes.none and any other
    /// unlisted type get an action that does nothing.
    /// </summary>
    private Func<ShareTypes, Action<EachItemInfo>> GetActionForType() {
        return type => {
            switch (type) {
                case ShareTypes.facebook:
                    return ShareOnFaceBook;
                case ShareTypes.whatsapp:
                    return ShareOnWhatsApp;
                case ShareTypes.sharechat:
                    return ShareOnShareChat;
                default:
                    return x => { return; };
            }
        };
    }

    private void ReadComaForShare() {
        whatsappShareText = _cm.Get<string> ("whatsapp_share_txt_exp", SHARE_TAG, string.Empty);
        sharechatShareText =  _cm.Get<string> ("sharechat_share_txt_exp", SHARE_TAG, string.Empty);
        shareBranchURL = _cm.Get<string> ("fb_share_link_exp", SHARE_TAG, string.Empty);
        Debug.Log("<color=magenta>EXP LOG:</color> whatsapp_share_txt_exp whatsappShareText:" + whatsappShareText);         
        Debug.Log("<color=magenta>EXP LOG:</color> sharechat_share_txt_exp sharechatShareText:" + sharechatShareText);         
        Debug.Log("<color=magenta>EXP LOG:</color> fb_share_link_expshareBranchURL:" + shareBranchURL);         
        shareImageURL = _cm.Get<string> (SHARE_IMAGE_URL_KEY, SHARE_TAG, string.Empty);
        // No default is passed for the refresh index and reward, so a missing key yields whatever
        // CoMaClient.Get returns for a long.
        shareRefreshIndex = _cm.Get<long> (SHARE_REFRESH_INDEX, SHARE_TAG);
        reward = _cm.Get<long> (SHARE_REWARDS, SHARE_TAG);

        shouldEnableFeature = _cm.Get<bool>(SHARE_SHOULD_ENABLE_FEATURE, SHARE_POPUP_TAG);

        // Entries are added in sharechat, facebook, whatsapp order. The facebook entry carries
        // whatsappShareText, and Configure gives it shareBranchURL as its link.
        listOfShare.Add(new EachShareIntentInfo(sharechatShareText, shareImageURL, ShareTypes.sharechat));
        listOfShare.Add(new EachShareIntentInfo(whatsappShareText, shareImageURL, ShareTypes.facebook));
        listOfShare.Add(new EachShareIntentInfo(whatsappShareText, shareImageURL, ShareTypes.whatsapp));

        // The 60, 180 list is only the fallback passed to Get; the value stored under
        // SHARE_POPUP_TRIGGER_LEVEL replaces it when it is present.
        talktimeCheckpoints = new List<long>() {
            60, 180
        };

        talktimeCheckpoints = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<List<long>>(SHARE_POPUP_TRIGGER_LEVEL, SHARE_POPUP_TAG, talktimeCheckpoints);


        // Builds one PowerUserCheckPointInfo per checkpoint in list order, so
        // GetPowerUserHolderForCheckPoint returns the first holder whose value matches.
        foreach (var item in talktimeCheckpoints)
        {
            PowerUserCheckPointInfo powerUserCheckPointInfo = new PowerUserCheckPointInfo ();
            powerUserCheckPointInfo.Initialize (item);
            _powerUserCheckPointInfoList.Add (powerUserCheckPointInfo);
        }
    }

    /// <summary>
    /// Returns a key string rather than display text; only the Popup requester gets the popup
    /// variant.
    /// </summary>
    public string GetHintText(PanelRequesterType panelType) {
        if (panelType == PanelRequesterType.Popup) {
            return "SHARE_HINT_TEXT_POPUP";
        }

        return "SHARE_HINT_TEXT_NORMAL";
    }
        


    public string GetPopUpTitle() {
        return sharePopUpTitle;
    }

    public string GetPopUpBody() {
        return sharePopupBody;
    }

    public bool ShouldEnableShare() {
        return shouldEnableFeature;
    }

    /// <summary>
    /// Reorders listOfShare for the requester, then gets a texture by one of three paths. If the
    /// stored refresh index differs from shareRefreshIndex, it downloads the image. If the indexes
    /// match and an image is stored, it uses the cached PNG. If they match but nothing is stored,
    /// it downloads again. Every path ends in OnTextureDownloadSuccess, which on the download paths
    /// runs later from the HTTP callback.
    /// </summary>
    public void Configure(SharePanel panel, Action<long> onSuccessShare, Action<long> OnFailedShare, PanelRequesterType panelType) {
        listOfShare = RearrangeIcons(listOfShare, panelType);

        // Stores the new refresh index first. The PNG is written only when the index read at the
        // start of Configure differs or no image is cached, so a texture loaded from the cache is
        // not encoded again. A fallback sprite texture is cached the same way, under the new
        // index.
        Action<Texture2D> OnTextureDownloadSuccess = tex => {
            PersistentDB.getInstance().Set<long>(SHARE_DOWNLOADED_REFRESH_INDEX_KEY, shareRefreshIndex);

            if (current_refresh_index != shareRefreshIndex || !PersistentDB.getInstance().Has(SHARE_DOWNLOADED_IMAGE)) {
                try {
                    var bytes = ImageConversion.EncodeToPNG(tex);
                    PersistentDB.getInstance().Set<byte[]>(SHARE_DOWNLOADED_IMAGE, bytes);
                } catch (Exception ex) {
                    var bytes = ImageConversion.EncodeToPNG(tex.DeCompress());
                    PersistentDB.getInstance().Set<byte[]>(SHARE_DOWNLOADED_IMAGE, bytes);
                }
            }

            //Clean up
            var totalChildCount = panel.GetHorizontalGroup().childCount;
            for (int i = 0; i < totalChildCount; i++) {
                UnityEngine.Object.DestroyObject(panel.GetHorizontalGroup().GetChild(i).gameObject);
            }

            Debug.LogError("++++++++++number of items in the share list+++++++++" + listOfShare.Count);
            // create items
            var rectTransform = panel.GetHorizontalGroup();
            // Each entry becomes one icon, and only the facebook entry gets shareBranchURL as its
            // link. The success and failure callbacks read the reward field at the moment they
            // fire. If building one icon throws, the error is logged and the remaining icons are
            // still created.
            listOfShare.ForEach(item => {
                try {
                    var item_type = item.share_type;
                    var shareItem = new EachItemInfo();
                    shareItem.onClickAction = GetActionForType().Invoke(item_type);
                    shareItem.spr = panel.GetSpriteForType()(item_type);
                    shareItem.text = item.share_text;
                    if (item_type == ShareTypes.facebook) {
                        shareItem.branchUrl = shareBranchURL;
                    } else {
                        shareItem.branchUrl = string.Empty;
                    }
                    shareItem.OnSuccess = () => {
                        onSuccessShare(this.reward);
                    };
                    shareItem.OnFailure = () => {
                        OnFailedShare(this.reward);
                    };
                    shareItem.URLSprite = tex;
                    var shareIconItem = panel.CreateGameObject();
                    shareIconItem.GetComponent<EachItemPrefabScript>()
                        .SetData(shareItem);
                    shareIconItem.transform.SetParent (rectTransform);
                    shareIconItem.transform.localScale = new Vector3 (1f, 1f, 1f);
                } catch (Exception e) {
                    MiviVo.Error (new[] {
                        "could not could create icon  type for " + item
                    });
                }
            });
        };

        // The stored index defaults to 0 when absent. For example, with a remote index of 0 on a
        // fresh install, the indexes match, no image is stored, and the last branch downloads.
        current_refresh_index = (PersistentDB.getInstance()).Get<long>(SHARE_DOWNLOADED_REFRESH_INDEX_KEY, 0);
        if(current_refresh_index != shareRefreshIndex) {
            // new image needs to downloaded
            // STEP 1: fetch image for shared url
            FetchImageForGivenURL(shareImageURL, OnTextureDownloadSuccess);
        } else {
            // get image from PersistentDB
            if(PersistentDB.getInstance().Has(SHARE_DOWNLOADED_IMAGE)) {
                var bytes = (PersistentDB.getInstance()).Get(SHARE_DOWNLOADED_IMAGE, new byte[0]);
                // The 512x512 size is only initial, because LoadImage resizes the texture to match
                // the decoded PNG.
                var texture = new Texture2D(IMG_WIDTH, IMG_HEIGHT);
                texture.LoadImage(bytes);
                OnTextureDownloadSuccess(texture);
            } else {
                // failed but url has not been updated
                FetchImageForGivenURL(shareImageURL, OnTextureDownloadSuccess);
            }            
        }
    }

    /// <summary>
    /// Each Share method records its source and adds a share count of 1, fires SHARE_CLICKED, and
    /// hands the item to SocialSharing.shareOn with its type and target package prefix. The
    /// MiviVo.Error call then logs that the intent was passed.
    /// </summary>
    private void ShareOnFaceBook(EachItemInfo info) {
        AnalyticsState.getInstance()._shareSource = AnalyticsConstant.Values.FACEBOOK;
        AnalyticsProxy.AddUserProperty(AnalyticsConstant.UserProperty.SHARE_COUNT, 1);
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.SHARE_CLICKED);
        SocialSharing.shareOn(info, ShareTypes.facebook, "com.facebook.katana");
        MiviVo.Error(new[] {
            "share on facebook intent passed"
        });
    }

    private void ShareOnWhatsApp(EachItemInfo info) {
        AnalyticsState.getInstance()._shareSource = AnalyticsConstant.Values.WHATSAPP;
        AnalyticsProxy.AddUserProperty(AnalyticsConstant.UserProperty.SHARE_COUNT, 1);
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.SHARE_CLICKED);
        SocialSharing.shareOn(info, ShareTypes.whatsapp, "com.whatsapp");
        MiviVo.Error(new[] {
            "share on whatsapp intent passed"
        });
    }

    private void ShareOnShareChat(EachItemInfo info) {
        AnalyticsState.getInstance()._shareSource = AnalyticsConstant.Values.SHARECHAT;
        AnalyticsProxy.AddUserProperty(AnalyticsConstant.UserProperty.SHARE_COUNT, 1);
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.SHARE_CLICKED);
        SocialSharing.shareOn(info, ShareTypes.sharechat, "in.mohalla.sharechat");
        MiviVo.Error(new[] {
            "share on sharechat intent passed"
        });
    }

    /// <summary>
    /// Falls back to the texture of the DEFAULT_IMAGE_NAME sprite in two cases. For a URL that
    /// fails CheckValidUrl it does so synchronously. When the HTTP callback gets no response it
    /// does so from that callback. Any non-null response has its data handed to LoadImage.
    /// </summary>
    public void FetchImageForGivenURL(string url, Action<Texture2D> onSuccess) {
        if (!Utilities.CheckValidUrl(url)) {
            var fallback_image = UISpriteProvider.GetInstance().GetSpriteForName(DEFAULT_IMAGE_NAME);
            onSuccess(fallback_image.TextureFromSprite());
            return;
        }

        HTTPRequest request = new HTTPRequest(new Uri(url), (req, response) => {
            Texture2D texture = new Texture2D(IMG_WIDTH, IMG_HEIGHT);
            if (response != null) {
                texture.LoadImage(response.Data);
                onSuccess(texture);
            } else {
                var fallback_image = UISpriteProvider.GetInstance().GetSpriteForName(DEFAULT_IMAGE_NAME);
                onSuccess(fallback_image.TextureFromSprite());
            }

        });
        request.Send();
    }

    /// <summary>
    /// Home puts sharechat first, then facebook, then whatsapp; any other requester gets facebook,
    /// whatsapp, sharechat. Entries are extracted before list.Clear(), and a type with no entry
    /// comes back as ShareTypes.none and is dropped. The same list instance is returned, with at
    /// most one entry per type.
    /// </summary>
    private List<EachShareIntentInfo> RearrangeIcons(List<EachShareIntentInfo> list, PanelRequesterType type) {
        Debug.LogError("++++panel request type+++++" + type.ToString());
        if (type == PanelRequesterType.Home) {
            var facebook = GetItemForShareType(ShareTypes.facebook, list);
            var whatsapp = GetItemForShareType(ShareTypes.whatsapp, list);
            var sharechat = GetItemForShareType(ShareTypes.sharechat, list);
            list.Clear();
            if (sharechat.share_type != ShareTypes.none) {
                list.Add(sharechat);
            }

            if (facebook.share_type != ShareTypes.none) {
                list.Add(facebook);
            }

            if (whatsapp.share_type != ShareTypes.none) {
                list.Add(whatsapp);
            }
        } else {
            var facebook = GetItemForShareType(ShareTypes.facebook, list);
            var whatsapp = GetItemForShareType(ShareTypes.whatsapp, list);
            var sharechat = GetItemForShareType(ShareTypes.sharechat, list);
            list.Clear();
            if (facebook.share_type != ShareTypes.none) {
                list.Add(facebook);
            }

            if (whatsapp.share_type != ShareTypes.none) {
                list.Add(whatsapp);
            }

            if (sharechat.share_type != ShareTypes.none) {
                list.Add(sharechat);
            }
        }

        return list;
    }

    /// <summary>
    /// Returns the last matching entry, or a none-typed placeholder with empty strings when nothing
    /// matches.
    /// </summary>
    private EachShareIntentInfo GetItemForShareType(ShareTypes type, List<EachShareIntentInfo> list) {
        var req = new EachShareIntentInfo(string.Empty, string.Empty, ShareTypes.none);
        //find return
        list.ForEach(item => {
            if (item.share_type == type) {
                req = item;
            }
        });
        return req;
    }


    /// <summary>
    /// Returns the checkpoint just before the given one in list order. With 60, 180, passing 180
    /// gives 60. The first checkpoint, an unknown value or a one-item list gives -1.
    /// </summary>
    public long GetOneChekPointBelow(long checkpoint)
    {
        for (int i = 0; i < talktimeCheckpoints.Count - 1; ++i) {   
            if (talktimeCheckpoints [i + 1] == checkpoint) {
                return talktimeCheckpoints [i];
            }
        }

        return -1;
    }



    /// <summary>
    /// For example, 60 gives "share_panel_power_user_60"; GetHandledKeyForCheckpoint appends
    /// "_SHOWN" to the same key.
    /// </summary>
    public string GetReachedKeyForCheckpoint(long checkpoint)
    {
        var power_user = SHARE_PANEL_POWER_USER;
        return power_user + "_" + checkpoint.ToString ();
    }


    public string GetHandledKeyForCheckpoint(long checkpoint)
    {
        var power_user = SHARE_PANEL_POWER_USER;
        return power_user + "_" + checkpoint.ToString () + "_SHOWN";
    }

    /// <summary>
    /// Returns null when no holder was built for the value, for example before ReadComaForShare has
    /// run or for a checkpoint that is not in the list.
    /// </summary>
    public PowerUserCheckPointInfo GetPowerUserHolderForCheckPoint(long checkpoint)
    {
        foreach (var item in _powerUserCheckPointInfoList) {
            if (item._checkpoint == checkpoint) {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Persists the value before marking the matching holder as reached; a value with no holder is
    /// still persisted.
    /// </summary>
    public void SetLastChekPointReached(long lastCheckPOint)
    {
        _lastCheckPoint = lastCheckPOint;
        PersistentDB.getInstance ().Set<long> (LAST_CHECKPOINT_REACHED, lastCheckPOint);


        PowerUserCheckPointInfo info = GetPowerUserHolderForCheckPoint (lastCheckPOint);
        if (info != null) {
            info.SetReachedAlready ();
        }
    }

    /// <summary>
    /// Reloads from PersistentDB instead of trusting the field, so the value survives restarts; it
    /// is -1 when nothing has been stored.
    /// </summary>
    public long GetLastCheckPOint()
    {
        _lastCheckPoint = PersistentDB.getInstance ().Get<long> (LAST_CHECKPOINT_REACHED, -1);

        return _lastCheckPoint;
    }

}
