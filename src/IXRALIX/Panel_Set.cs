/*
 * Settings panel with two sliders for music and sound-effect volume; each change is saved
 * immediately and pushed to ToolsManager. It also opens the SDK's user agreement and privacy
 * pages. Closing plays a click sound and hides the panel through UIManager.
 */
using UnityEngine;
using UnityEngine.UI;
using ByteDance.Union;

namespace IXRALIX
{
    public class Panel_Set : BasePanel
    {
        Button btnClose;
        Button btnYinSi;
        Button btnXieYi;
        Slider sldYinYue;
        Slider sldYinXiao;
        GameData gameData;

        public Panel_Set()
        {
            ABpath("Panel/Panel_Set");
        }
        protected override void _OnInit()
        {
            gameData = MainManager.Instance.GetGameData();
            btnClose = m_myTran.Find("panel/imgBg/btnClose").GetComponent<Button>();
            sldYinYue = m_myTran.Find("panel/imgBg/sldYinYue").GetComponent<Slider>();
            sldYinXiao = m_myTran.Find("panel/imgBg/sldYinXiao").GetComponent<Slider>();
            btnYinSi = m_myTran.Find("panel/imgBg/btnYinSi").GetComponent<Button>();
            btnXieYi = m_myTran.Find("panel/imgBg/btnXieYi").GetComponent<Button>();
            // On the first Create the sliders are set from saved values before _AddEvent attaches
            // listeners, so restoring them does not trigger a save.
            sldYinYue.value = (float)gameData.yinYueValue;
            sldYinXiao.value = (float)gameData.yinXiaoValue;
        }
        protected override void _AddEvent()
        {
            base._AddEvent();
            btnClose.onClick.AddListener(__BtnCloseClick);
            // The lambdas ignore the value passed in; the handlers read slider.value directly,
            // which holds the same value.
            sldYinYue.onValueChanged.AddListener(_ => __YinYueClick());
            sldYinXiao.onValueChanged.AddListener(_ => __YinXiaoClick());
            btnYinSi.onClick.AddListener(__Privacy);
            btnXieYi.onClick.AddListener(__Protocol);
        }

        void __YinYueClick()
        {
            // Every slider value change writes and saves the game data, so one drag causes a save
            // for each intermediate value.
            gameData.yinYueValue = sldYinYue.value;
            MainManager.Instance.SaveGameData();
            ToolsManager.Instance.ChangeBgValue((float)gameData.yinYueValue);
        }
        void __YinXiaoClick()
        {
            gameData.yinXiaoValue = sldYinXiao.value;
            MainManager.Instance.SaveGameData();
            ToolsManager.Instance.ChangeYinXiaoValue((float)gameData.yinXiaoValue);
        }

        void __BtnCloseClick()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn);
            UIManager.Instance.HidePanel<Panel_Set>();
        }

        void __Protocol()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn);
            LGSDKDevKit.DevKitBaseService.OpenUserProtocol();
        }

        void __Privacy()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn);
            LGSDKDevKit.DevKitBaseService.OpenPrivacyProtocol();
        }

        void __FeedBack()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn);
        }

        protected override void _RemoveAtAll()
        {
            base._RemoveAtAll();
            // Removal sets time back to normal speed, whatever the time scale was while the panel
            // was open.
            Time.timeScale = 1;
        }
    }
}
