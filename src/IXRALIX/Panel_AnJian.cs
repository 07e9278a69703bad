/*
 * Shows and upgrades the four security-check slots whose levels are kept in row 1 of the saved
 * building levels. _OnInit caches the panel widgets and the shared game data. _AddEvent gathers
 * each slot's widgets from the four Grid children and wires their buttons. __UpdataUI redraws
 * every slot from config rows found through GetStringId, and __UpdataUI reads the per-slot lists,
 * so it works only after _AddEvent has filled them. A purchase in __BtnUpLv spends coins, raises
 * the level, saves, updates the scene model and redraws.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IXRALIX
{
    /// <summary>
    /// 安检
    /// </summary>
    public class Panel_AnJian : BasePanel
    {
        private Button btnClose;
        private Text txtTitle;
        private Text txtALLShouYi;

        private GameData gameData;

        /// <summary>
        /// Parent of the slot rows; child i holds the widgets of slot index i, for i from 0 to 3.
        /// </summary>
        private Transform Grid;

        private List<Button> btnUpList;
        private List<Text> txtLvList;
        private List<Text> txtPriceList;
        private List<Image> imgIconList;
        private List<Text> txtShouYiList;
        /// <summary>
        /// These two lists are created here, while the other per-slot lists are created in _OnInit;
        /// all of them are filled in _AddEvent.
        /// </summary>
        private List<Text> txtPassTimeList = new List<Text>();
        private List<Text> txtSinglePriceList = new List<Text>();
        private int count;
        /// <summary>
        /// Scratch level shared by __UpdataUI and GetStringId; every GetStringId call overwrites it
        /// with the level of the slot asked for.
        /// </summary>
        private int lv;

        public Panel_AnJian() { ABpath("Panel/Panel_AnJian"); }

        protected override void _OnInit()
        {
            btnUpList = new List<Button>();
            txtLvList = new List<Text>();
            txtPriceList = new List<Text>();
            imgIconList = new List<Image>();
            txtShouYiList = new List<Text>();

            gameData = MainManager.Instance.GetGameData();
            btnClose = m_myTran.Find("panel/btnClose").GetComponent<Button>();
            txtTitle = m_myTran.Find("panel/imgBg/txtTitle").GetComponent<Text>();
            Grid = m_myTran.Find("panel/imgBg/Grid");
            txtALLShouYi = m_myTran.Find("panel/imgBg/txtAllShouYi").GetComponent<Text>();
        }

        protected override void _AddEvent()
        {
            base._AddEvent();
            btnClose.onClick.AddListener(__BtnCloseClick);

            // Every list gets one entry per pass, in the same order, so index i in each list
            // refers to the same slot.
            for (int i = 0; i < 4; ++i)
            {
                Button btnUp = Grid.GetChild(i).Find("btnUp").GetComponent<Button>();
                // btnUp is declared inside the loop, so each closure captures its own button,
                // which __BtnUpLv matches against btnUpList to find the slot.
                btnUp.onClick.AddListener(() =>
                {
                    __BtnUpLv(btnUp);
                });
                btnUpList.Add(btnUp);
                txtLvList.Add(Grid.GetChild(i).Find("txtLv").GetComponent<Text>());
                txtPriceList.Add(btnUp.transform.Find("txtPrice").GetComponent<Text>());
                imgIconList.Add(Grid.GetChild(i).Find("iconBg/icon").GetComponent<Image>());
                txtShouYiList.Add(Grid.GetChild(i).Find("txtShouYi").GetComponent<Text>());
                txtPassTimeList.Add(Grid.GetChild(i).Find("txtPassTime").GetComponent<Text>());
                txtSinglePriceList.Add(Grid.GetChild(i).Find("txtSinglePrice").GetComponent<Text>());
            }
            __UpdataUI();
        }

        //刷新UI
        private void __UpdataUI()
        {
            count = 0;
            long ALLCoin = 0;
            // Counts every nonzero level in row 1, so the title reads how many slots are unlocked,
            // e.g. levels 3,1,0,0 give "2/4".
            for (int i = 0; i < gameData.AllBuildingLvList[1].Count; i++)
            {
                if (gameData.AllBuildingLvList[1][i] > 0)
                {
                    count++;
                }
            }
            txtTitle.text = "安检（" + count + "/4)";
            for (int i = 0; i < 4; ++i)
            {
                lv = gameData.AllBuildingLvList[1][i];
                // Level 0 means locked: the slot shows only the unlock price from its "n_0" config
                // row, the lock icon and placeholder stats.
                if (lv == 0)
                {
                    txtLvList[i].text = "暂未解锁";
                    txtPriceList[i].text = ToolsManager.Instance.CoinToString(BinDataReader.GetAnJianConfigData(GetStringId(i)).UpPrice);
                    imgIconList[i].sprite = Resources.Load<Sprite>("UI/Icon/Lock");
                    imgIconList[i].SetNativeSize();
                    txtShouYiList[i].text = "???";
                    txtPassTimeList[i].text = "???";
                    txtSinglePriceList[i].text = "???";
                    btnUpList[i].transform.GetChild(0).GetComponent<Text>().text = "解锁";
                }
                else
                {
                    txtLvList[i].text = BinDataReader.GetAnJianConfigData(GetStringId(i)).Name + " Lv." + lv;
                    imgIconList[i].sprite = Resources.Load<Sprite>("UI/Icon/AnJian_" + BinDataReader.GetAnJianConfigData(GetStringId(i)).Model);
                    imgIconList[i].SetNativeSize();
                    txtShouYiList[i].text = "$" + ToolsManager.Instance.CoinToString(BinDataReader.GetAnJianConfigData(GetStringId(i)).CoinMin) + "/min";
                    txtPassTimeList[i].text = BinDataReader.GetAnJianConfigData(GetStringId(i)).PassTime + "s/人";
                    txtSinglePriceList[i].text = "$" + ToolsManager.Instance.CoinToString(BinDataReader.GetAnJianConfigData(GetStringId(i)).PassPrice) + "/人";
                    btnUpList[i].transform.GetChild(0).GetComponent<Text>().text = "升级";
                    // At level 20 the button is made non-interactable and the price text replaced;
                    // nothing in this panel turns it back on.
                    if (lv == 20)
                    {
                        btnUpList[i].interactable = false;
                        txtPriceList[i].text = "已满级";
                    }
                    else
                    {
                        txtPriceList[i].text = ToolsManager.Instance.CoinToString(BinDataReader.GetAnJianConfigData(GetStringId(i)).UpPrice);
                    }
                }
                // Added for every slot, locked ones included, whose level-0 config row then
                // supplies the value.
                ALLCoin += BinDataReader.GetAnJianConfigData(GetStringId(i)).CoinMin;
            }
            txtALLShouYi.text = "$" + ToolsManager.Instance.CoinToString(ALLCoin) + "/min";
            // Shakes the income text on the main game panel after each redraw.
            UIManager.Instance.GetPanel<Panel_Game>().TxtShouYiShake();
        }

        private void __BtnCloseClick()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn, false);
            UIManager.Instance.HidePanel<Panel_AnJian>();
        }

        private void __BtnUpLv(Button btnUp)
        {
            // Stays 0 if the button is not found in btnUpList.
            int index = 0;
            for (int i = 0; i < btnUpList.Count; i++)
            {
                if (btnUp == btnUpList[i])
                {
                    index = i;
                }
            }
            // The price comes from the row for the current level, so for a locked slot it is the
            // unlock cost.
            long Price = BinDataReader.GetAnJianConfigData(GetStringId(index)).UpPrice;
            if (gameData.Coin >= Price)
            {
                ToolsManager.Instance.PlayAudio(AudioConst.upLv, false);
                // The coins are spent and the level raised before saving, so the stored data holds
                // both; the redraw afterwards reads the rows for the new level.
                gameData.Coin -= Price;
                gameData.AllBuildingLvList[1][index]++;
                MainManager.Instance.SaveGameData();
                MainManager.Instance.AnJianKouUpModel(index);
                __UpdataUI();
            }
            else
            {
                ToolsManager.Instance.PlayAudio(AudioConst.tips, false);
                Debug.Log("金币不足 无法升级建筑");
                ToolsManager.Instance.ShowTipsEffect("TipsItem", Vector3.zero, Const.tipList[0]);
            }
        }

        //获取字符串索引
        private string GetStringId(int id)
        {
            // Builds the config key as 1-based slot number, underscore, level: slot index 2 at
            // level 3 gives "3_3".
            lv = gameData.AllBuildingLvList[1][id];
            return (id + 1) + "_" + lv;
        }

        protected override void _RemoveAtAll()
        {
            base._RemoveAtAll();
        }
    }
}
