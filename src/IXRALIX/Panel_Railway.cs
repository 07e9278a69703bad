/*
 * Displays and upgrades the single entry stored at AllBuildingLvList[2][0] in GameData. _OnInit
 * caches the widgets under Grid's first child and draws them through __UpdataUI, and _AddEvent
 * wires the close and upgrade buttons. Each config row is looked up by the current level alone, so
 * the figures shown belong to the entry's present level. Every redraw also asks Panel_Game to run
 * TxtShouYiShake.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IXRALIX
{
    public class Panel_Railway : BasePanel
    {
        Button btnClose;
        Text txtTitle;
        Text txtAllShouYi;

        GameData gameData;

        /// <summary>
        /// Only Grid's first child is used; every widget cached below belongs to it.
        /// </summary>
        Transform Grid;
        Button btnUp;
        Text txtLv;
        Text txtPrice;
        Image imgIcon;
        Text txtShouYi;
        Text txtPassTime;
        /// <summary>
        /// 人均价格
        /// </summary>
        Text txtSinglePrice;

        /// <summary>
        /// count and lv are scratch fields; GetStringId overwrites lv on each call.
        /// </summary>
        int count = 0;
        int lv;
        public Panel_Railway()
        {
            ABpath("Panel/Panel_Railway");
        }

        protected override void _OnInit()
        {
            gameData = MainManager.Instance.GetGameData();

            btnClose = m_myTran.Find("panel/btnClose").GetComponent<Button>();
            txtTitle = m_myTran.Find("panel/imgBg/txtTitle").GetComponent<Text>();

            Grid = m_myTran.Find("panel/imgBg/Grid");

            btnUp = Grid.GetChild(0).Find("btnUp").GetComponent<Button>();
            txtLv = Grid.GetChild(0).Find("txtLv").GetComponent<Text>();
            txtPrice = btnUp.transform.Find("txtPrice").GetComponent<Text>();
            imgIcon = Grid.GetChild(0).Find("iconBg/icon").GetComponent<Image>();
            txtShouYi = Grid.GetChild(0).Find("txtShouYi").GetComponent<Text>();
            txtPassTime = Grid.GetChild(0).Find("txtPassTime").GetComponent<Text>();
            txtSinglePrice = Grid.GetChild(0).Find("txtSinglePrice").GetComponent<Text>();

            txtAllShouYi = m_myTran.Find("panel/imgBg/txtAllShouYi").GetComponent<Text>();

            // Drawn once at init; after that, the upgrade handler redraws only after a successful
            // purchase.
            __UpdataUI();
        }


        protected override void _AddEvent()
        {
            base._AddEvent();
            btnClose.onClick.AddListener(__BtnCloseClick);
            btnUp.onClick.AddListener(__BtnUpLv);
        }


        void __UpdataUI()
        {
            count = 0;
            // Counts unlocked entries in list 2 against a fixed denominator of 1.
            for (int i = 0; i < gameData.AllBuildingLvList[2].Count; i++)
            {
                if (gameData.AllBuildingLvList[2][i] > 0)
                {
                    count++;
                }
            }
            txtTitle.text = "摆渡车（" + count + "/1)";
            lv = gameData.AllBuildingLvList[2][0];

            // Level 0 shows the Lock sprite and the level-0 row's UpPrice as the unlock cost;
            // SetNativeSize resizes the image to each loaded sprite.
            if (lv == 0)
            {
                txtLv.text = "暂未解锁";
                txtPrice.text = ToolsManager.Instance.CoinToString(BinDataReader.GetRailwayConfigData(GetStringId(0)).UpPrice);
                imgIcon.sprite = Resources.Load<Sprite>("UI/Icon/Lock");
                imgIcon.SetNativeSize();
                txtShouYi.text = "???";
                txtPassTime.text = "???";
                txtSinglePrice.text = "???";
                btnUp.transform.GetChild(0).GetComponent<Text>().text = "解锁";
            }
            else
            {
                txtLv.text = BinDataReader.GetRailwayConfigData(GetStringId(0)).Name + " Lv." + lv;
                imgIcon.sprite = Resources.Load<Sprite>("UI/Icon/Railway_1");
                imgIcon.SetNativeSize();
                txtShouYi.text = "$" + ToolsManager.Instance.CoinToString(BinDataReader.GetRailwayConfigData(GetStringId(0)).CoinMin) + "/min";
                txtPassTime.text = BinDataReader.GetRailwayConfigData(GetStringId(0)).PosCount + "人/班";
                txtSinglePrice.text = "$" + ToolsManager.Instance.CoinToString(BinDataReader.GetRailwayConfigData(GetStringId(0)).PeoplePrice) + "/人";
                btnUp.transform.GetChild(0).GetComponent<Text>().text = "升级";
                // Level 20 disables the button and shows the max-level text instead of a price.
                if (lv == 20)
                {
                    btnUp.interactable = false;
                    txtPrice.text = "已满级";
                }
                else
                {
                    txtPrice.text = ToolsManager.Instance.CoinToString(BinDataReader.GetRailwayConfigData(GetStringId(0)).UpPrice);
                }

            }

            // The total uses CoinMin from the current-level row even while locked, so at level 0
            // it shows the level-0 row's value.
            txtAllShouYi.text = "$" + ToolsManager.Instance.CoinToString(BinDataReader.GetRailwayConfigData(GetStringId(0)).CoinMin) + "/min";

            // Needs Panel_Game to be obtainable from UIManager on every redraw, including the
            // first one in _OnInit.
            UIManager.Instance.GetPanel<Panel_Game>().TxtShouYiShake();

        }



        void __BtnCloseClick()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn);
            UIManager.Instance.HidePanel<Panel_Railway>();
        }


        void __BtnUpLv()
        {
            long price = BinDataReader.GetRailwayConfigData(GetStringId(0)).UpPrice;

            if (gameData.Coin >= price)
            {
                ToolsManager.Instance.PlayAudio(AudioConst.upLv);
                gameData.Coin -= price;
                // Order: pay, raise the level, save, update the scene model, then redraw from the
                // new level's row.
                gameData.AllBuildingLvList[2][0]++;
                MainManager.Instance.SaveGameData();

                MainManager.Instance.RailwayUpModel();
                __UpdataUI();
            }
            else
            {
                ToolsManager.Instance.PlayAudio(AudioConst.tips);
                Debug.Log("金币不足 无法升级建筑");
                ToolsManager.Instance.ShowTipsEffect("TipsItem", Vector3.zero, Const.tipList[0]);
            }
        }


        /// <summary>
        /// The key is only the level as text, so level 4 gives "4". id picks the index within list
        /// 2, and only 0 is passed.
        /// </summary>
        string GetStringId(int id)
        {
            lv = gameData.AllBuildingLvList[2][id];
            return lv.ToString();
        }
        protected override void _RemoveAtAll()
        {
            base._RemoveAtAll();
        }

    }
}
