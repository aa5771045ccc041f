/*
 * Share panel that shows itself only when the share handler allows sharing. When enabled, it picks
 * which hint text is visible from the requester type, registers itself and two reward callbacks
 * with the handler, and fills in localized hint text. It also gives the handler what it needs to
 * build icons: a sprite lookup by share type, the horizontal group, and instantiation of the icon
 * prefab. When sharing is disabled, the panel deactivates and configures nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;
using Zenject;

public class SharePanel : MonoBehaviour
{
    #region Variables

    [SerializeField] RectTransform HorizontalGroup;
    [SerializeField] TextMeshProUGUI HintTextLEFT;
    [SerializeField] TextMeshProUGUI HintTextCENTER;

    [SerializeField] Sprite FaceBookIcon;
    [SerializeField] Sprite WhatAppIcon;
    [SerializeField] Sprite ShareChatIcon;
    [SerializeField] Sprite DefaultIcon;

    [SerializeField] GameObject EachIconPrefab;

    [Inject] SharePanelHandler _sharePanelHandler;
    [Inject] RLocalizationManager _LocalizationManager;
    #endregion

    #region Methods

    public System.Func<ShareTypes, Sprite> GetSpriteForType()
    {
        // Facebook, WhatsApp and ShareChat get their own icons. Any other type falls back to
        // DefaultIcon.
        return (ShareTypes type) => { 
            switch (type) { 
                case ShareTypes.facebook: return FaceBookIcon; 
                case ShareTypes.whatsapp: return WhatAppIcon;
                case ShareTypes.sharechat: return ShareChatIcon;
            }
            return DefaultIcon; 
        };
    }
    public void Configure(PanelRequesterType paneltype)
    {
       
        
        if (_sharePanelHandler.ShouldEnableShare())
        {
            gameObject.SetActive(true);
            ConfigureHintText(paneltype);
            _sharePanelHandler.Configure(this, GiveRewardOnSuccess, GiveFeedbackOnFailedShare, paneltype);
            Localize(_LocalizationManager.GetActiveLanguage(), paneltype);
            
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void ConfigureHintText(PanelRequesterType paneltype)
    {
        // Home shows the left hint, and GameSummary and PowerUser show the centered one. Any other
        // type leaves both hints as they were.
        if (paneltype == PanelRequesterType.Home)
        {
            HintTextLEFT.gameObject.SetActive(true);
            HintTextCENTER.gameObject.SetActive(false);
        }
        if (paneltype == PanelRequesterType.GameSummary || paneltype == PanelRequesterType.PowerUser)
        {
            HintTextLEFT.gameObject.SetActive(false);
            HintTextCENTER.gameObject.SetActive(true);
        }
    }

    public RectTransform GetHorizontalGroup()
    {
        return HorizontalGroup;
    }

    public GameObject CreateGameObject()
    {
        // The prefab is created at the panel's position with no parent, so the caller must place
        // it, for example under the horizontal group.
        return Instantiate(EachIconPrefab, transform.position, Quaternion.identity);
    }

    public void GiveRewardOnSuccess(long amount)
    {
        // Grants the amount as coins through the wallet. Both the success and failure callbacks
        // only log.
        WalletTaskTrigger.UpdateWalletForShare(
            Currency.COIN, 
            amount, 
            () => {   TeldaLio.MiviVo.Error("reward amount granted " + amount);  }, 
            () => {  TeldaLio.MiviVo.Error("reward amount failed be granted "+ amount); });
    }

    public void GiveFeedbackOnFailedShare(long amount)
    {
        TeldaLio.MiviVo.Error("reward amount failed be granted "+ amount);
    }

    public void Localize(string languageKey, PanelRequesterType paneltype)
    {

      Dictionary<string, Dictionary<string, string>> langMap = _LocalizationManager.GetlangMap();
      // The hint is always looked up in the English map. The active language's action from
      // GetActionMap then converts the translated string. Missing keys in any of these
      // dictionaries throw KeyNotFoundException.
      string key = "lang_eng";
      string keyText = _sharePanelHandler.GetHintText(paneltype);
      HintTextLEFT.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[key][keyText]));
      // Both hint labels get the same text, because ConfigureHintText decides which one is
      // visible.
      HintTextCENTER.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[key][keyText]));
      
    }
    #endregion
}
