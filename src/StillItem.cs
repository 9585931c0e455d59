/*
 * Drives one cell of the still gallery. Awake caches the button, lock icon, still image and NEW
 * badge from child objects. After that, SetBlank shows a locked cell that cannot be tapped, or
 * SetStill shows a still's sprite and NEW badge and wires the tap that opens the still.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StillItem : UIMonoBehaviour
{
    UIButton _Button = null;
    GameObject _LockIconObj = null;
    Image _StillImage = null;

    Image _NewImage = null;

    void Awake()
    {
        _Button = GetComponent<UIButton>();
        _LockIconObj = GetDeepChildObject("LockIcon");
        _StillImage = GetDeepChildComponent<Image>("ImageLine");
        _NewImage = GetDeepChildComponent<Image>("Image00");
    }
        
    public void SetBlank()
    {
        _Button.SetInteractive(false);
        _LockIconObj.SetActive(true);
        _StillImage.enabled = false;
        _NewImage.gameObject.SetActive(false);
    }
    
    public void SetStill(string StillID, bool isNew)
    {
        // Two-step lookup: TableDataListIdx maps the still ID to an index into TableDataList, and
        // the tap closure captures the record found there.
        StillMan.StillTableData stillData = StillMan.Ins.TableDataList[StillMan.Ins.TableDataListIdx[StillID]];

        //イメージを変更する
        Sprite sp = ResourceManager.GetSprite(stillData.Path);
        // Sets overrideSprite, so the Image's own sprite field is left unchanged.
        _StillImage.overrideSprite = sp;

        //NEWイメージを変更する
        _NewImage.gameObject.SetActive(isNew);
        
        //ADV再生ボタン
        Action act = () =>
        {
            //効果音
            SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);
            //スチルを表示する
            StillController.Ins.OpenStill(stillData, false);

            //New解除
            StillMan.Ins.SetNew(stillData.ID);
            // The badge is also hidden here, so the cell updates without being rebuilt.
            _NewImage.gameObject.SetActive(false);
        };

        _Button.SetupAction(act);
    }
}
