/*
 * Main game HUD: shows the coin balance and total income per minute, and opens the settings,
 * building and secretary panels. _OnInit caches the widgets and registers __Update with
 * MainManager, which then rewrites both texts on each call until _RemoveAtAll unregisters it.
 * Other panels call CoinTextShake and TxtShouYiShake to shake the matching text, each through its
 * own reusable tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace IXRALIX
{
    public class Panel_Game : BasePanel
    {
        // 设置按钮
        private Button btnSet;
        // 金币文本
        private Text txtCoin;
        // 每分钟收益
        private Text txtShouYi;

        private GameData gameData;

        private GameObject newPlayer;

        //建筑按钮
        private Button btnJianPiao;
        private Button btnAnJian;
        private Button btnRailway;
        private Button btnRocket;

        //秘书
        private Button btnPeople;

        /// <summary>
        /// Created on the first shake and then kept for reuse.
        /// </summary>
        private Tweener tweenerCoin;
        private Tweener tweenerShouYi;
        /// <summary>
        /// Income per minute, rebuilt from zero on every __Update.
        /// </summary>
        private long shouYi;

        //设置金币文本震动
        public void CoinTextShake()
        {
            __CoinTextShake();
        }


        public void TxtShouYiShake()
        {
            __TxtShouYiShake();
        }

        public Panel_Game() { ABpath("Panel/Panel_Game"); }

        protected override void _OnInit()
        {
            gameData = MainManager.Instance.GetGameData();

            btnSet = m_myTran.Find("panel/imgTopBg/btnSet").GetComponent<Button>();
            txtCoin = m_myTran.Find("panel/imgTopBg/imgCoin/txtCoin").GetComponent<Text>();

            btnJianPiao = m_myTran.Find("panel/btns/btnJianPiao").GetComponent<Button>();
            btnAnJian = m_myTran.Find("panel/btns/btnAnJian").GetComponent<Button>();
            btnRailway = m_myTran.Find("panel/btns/btnRailway").GetComponent<Button>();
            btnRocket = m_myTran.Find("panel/btns/btnRocket").GetComponent<Button>();

            btnPeople = m_myTran.Find("panel/btns/btnPeople").GetComponent<Button>();

            txtShouYi = m_myTran.Find("panel/imgTopBg/img/txtShouYi").GetComponent<Text>();

            MainManager.Instance.RegisterUpdate(__Update);
        }

        protected override void _OnShow()
        {
            base._OnShow();
        }

        protected override void _AddEvent()
        {
            base._AddEvent();
            btnSet.onClick.AddListener(__BtnSet);
            btnJianPiao.onClick.AddListener(__BtnJianPiaoClick);
            btnAnJian.onClick.AddListener(__BtnAnJianClick);
            btnRailway.onClick.AddListener(__BtnRailwayClick);
            btnRocket.onClick.AddListener(__BtnRocketClick);

            btnPeople.onClick.AddListener(__BtnPeopleClick);
        }

        private void __CoinTextShake()
        {
            if (tweenerCoin == null)
            {
                // SetAutoKill(false) keeps the tween after it ends, so later calls can Restart it
                // instead of building a new one; 0.5 is the duration and 0.7 the shake strength.
                tweenerCoin = txtCoin.transform.DOShakeScale(0.5f, 0.7f).SetAutoKill(false);
            }
            else
            {
                // A shake that is still running is left to finish rather than started over.
                if (!tweenerCoin.IsPlaying())
                {
                    tweenerCoin.Restart();
                }
            }
        }

        private void __HideNewPlayer()
        {
            if (newPlayer.activeInHierarchy)
            {
                newPlayer.SetActive(false);
            }
        }
        /// <summary>
        /// 打开设置面板
        /// </summary>
        private void __BtnSet()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn, false);
            UIManager.Instance.ShowPanel<Panel_Set>(panelLevel.Normal);
        }

        private void __Update()
        {
            txtCoin.text = ToolsManager.Instance.CoinToString(gameData.Coin);
            shouYi = 0;
            // Adds the CoinMin of each slot's current level row for the ticket, security and
            // rocket rows 0, 1 and 3, locked slots included through their level-0 rows.
            for (int i = 0; i < 4; ++i)
            {
                shouYi += BinDataReader.GetJianPiaoConfigData(GetStringId(0, i)).CoinMin;
                shouYi += BinDataReader.GetAnJianConfigData(GetStringId(1, i)).CoinMin;
                shouYi += BinDataReader.GetRocketConfigData(GetStringId(3, i)).CoinMin;
            }
            // The railway uses only row 2 slot 0, and its config key is the bare level, e.g. level
            // 2 gives "2", unlike the "slot_level" keys of the other rows.
            shouYi += BinDataReader.GetRailwayConfigData(gameData.AllBuildingLvList[2][0].ToString()).CoinMin;

            txtShouYi.text = "$" + ToolsManager.Instance.CoinToString(shouYi) + "/min";
        }

        private void __TxtShouYiShake()
        {
            if (tweenerShouYi == null)
            {
                // Same create-once, restart-when-idle scheme as the coin tween.
                tweenerShouYi = txtShouYi.transform.DOShakeScale(0.5f, 0.7f).SetAutoKill(false);
            }
            else
            {
                if (!tweenerShouYi.IsPlaying())
                {
                    tweenerShouYi.Restart();
                }
            }
        }

        private string GetStringId(int index, int id)
        {
            // Key is the 1-based slot and its level: row 1, slot 0 at level 5 gives "1_5".
            int lv = gameData.AllBuildingLvList[index][id];
            return (id + 1) + "_" + lv;
        }
        /// <summary>
        /// 检票
        /// </summary>
        private void __BtnJianPiaoClick()
        {
            // The building panels are opened through MainManager, while settings and secretary go
            // through UIManager directly.
            MainManager.Instance.ShowJianPiaoPanel();
        }
        /// <summary>
        /// 安检
        /// </summary>
        private void __BtnAnJianClick()
        {
            MainManager.Instance.ShowAnJianPanel();
        }
        /// <summary>
        /// 铁路
        /// </summary>
        private void __BtnRailwayClick()
        {
            MainManager.Instance.ShowRailwayPanel();
        }
        /// <summary>
        /// 火箭
        /// </summary>
        private void __BtnRocketClick()
        {
            MainManager.Instance.ShowRocketPanel();
        }

        /// <summary>
        /// 打开秘书
        /// </summary>
        private void __BtnPeopleClick()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn, false);
            // ShowPanel returns the panel instance, on which OpenPanel(0) is called at once.
            UIManager.Instance.ShowPanel<Panel_People>(panelLevel.Normal).OpenPanel(0);
        }

        protected override void _RemoveAtAll()
        {
            base._RemoveAtAll();
            // Stops the update callback so __Update no longer runs for this panel.
            MainManager.Instance.UnregisterUpdate(__Update);
        }




    }
}
