/*
 * Shows a pausing dialog in one of two views, chosen through ChoosePanel: panel_Net offers only
 * quit, and panel_Quit offers quit or continue. _OnInit sets Time.timeScale to 0. The continue
 * button hides the panel and sets the time scale back to 1. Both quit buttons end the application
 * through Application.Quit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IXRALIX
{
    public class Panel_Quit : BasePanel
    {
        Button btnQuit_2;
        Button btnQuit;
        Button btnContinue;


        GameObject panel_Net;
        GameObject panel_Quit;

        /// <summary>
        /// 面板选择
        /// </summary>
        /// <param name="isNet">是网络弹窗还是退出弹窗
        /// 如果为true，退出弹窗将会被隐藏 而 网络弹窗将会显示
        /// 否则 退出弹窗将会被显示 而 网络弹窗将会隐藏</param>
        public void ChoosePanel(bool isNet)
        {
            panel_Net.SetActive(isNet);
            panel_Quit.SetActive(!isNet);
        }
        public Panel_Quit()
        {
            ABpath("Panel/Panel_Quit");
        }

        protected override void _OnInit()
        {
            panel_Net = m_myTran.Find("panel_Net").gameObject;
            panel_Quit = m_myTran.Find("panel_Quit").gameObject;

            btnQuit = m_myTran.Find("panel_Net/btnQuit").GetComponent<Button>();
            btnQuit_2 = m_myTran.Find("panel_Quit/btnQuit_2").GetComponent<Button>();
            btnContinue = m_myTran.Find("panel_Quit/btnContinue").GetComponent<Button>();

            // A time scale of 0 stops time-scaled updates and animations until __CloseClick
            // restores 1.
            Time.timeScale = 0;

        }


        protected override void _AddEvent()
        {
            base._AddEvent();

            btnQuit.onClick.AddListener(__QuitClick);
            btnQuit_2.onClick.AddListener(__QuitClick);

            btnContinue.onClick.AddListener(__CloseClick);
        }

        /// <summary>
        /// 退出游戏
        /// </summary>
        void __QuitClick()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn);
            Application.Quit();
        }


        void __CloseClick()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn);
            UIManager.Instance.HidePanel<Panel_Quit>();
            // Restored after hiding; without it the game would stay frozen after Continue.
            Time.timeScale = 1;
        }


        protected override void _RemoveAtAll()
        {
            base._RemoveAtAll();
        }
    }
}
