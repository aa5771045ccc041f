/*
 * Shows an item's sprite and, on every button click, calls the item's own onClickAction with that
 * item's info.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class EachItemPrefabScript : MonoBehaviour
{
    [SerializeField] Image _iconImage;
    [SerializeField] Button _iconButton;
    
    public void SetData(EachItemInfo info)
    {
        _iconImage.sprite = info.spr;
        
        _iconButton.OnClickAsObservable().Subscribe(_ =>
        {
            info.onClickAction(info);
        }); 
    }
}
