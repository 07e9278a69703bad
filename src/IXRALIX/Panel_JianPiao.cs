/*
 * Shows and upgrades the four ticket-check slots whose levels are kept in row 0 of the saved
 * building levels. _OnInit caches the shared game data and the fixed widgets. _AddEvent collects
 * the per-slot widgets from the four Grid children and binds each upgrade button. __UpdataUI fills
 * every slot from config rows keyed by GetStringId, and it needs the per-slot lists that _AddEvent
 * builds. Buying in __BtnUpLv deducts coins, raises the level, saves, updates the scene model and
 * redraws.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IXRALIX
{
    /// <summary>
    /// 检票界面
    /// </summary>
    public class Panel_JianPiao : BasePanel
    {
        private Button btnClose;
        private Text txtTitle;
        private Text txtALLShouYi;

        private GameData gameData;

        /// <summary>
        /// Parent of the slot rows; child i carries the widgets of slot index i.
        /// </summary>
        private Transform Grid;

        private List<Button> btnUpList;
        private List<Text> txtLvList;
        private List<Text> txtPriceList;
        private List<Image> imgIconList;
        private List<Text> txtShouYiList;
        /// <summary>
        /// Created at declaration, while the other per-slot lists are created in _OnInit; all of
        /// them are filled in _AddEvent.
        /// </summary>
        private List<Text> txtPassTimeList = new List<Text>();
        private List<Text> txtSinglePriceList = new List<Text>();
        private int count;
        /// <summary>
        /// Scratch level shared with GetStringId, which overwrites it on each call.
        /// </summary>
        private int lv;

        public Panel_JianPiao() { ABpath("Panel/Panel_JianPiao"); }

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

            // Each pass adds one entry to every list, keeping index i aligned with slot i across
            // all of them.
            for(int i = 0; i < 4; ++i)
            {
                Button btnUp = Grid.GetChild(i).Find("btnUp").GetComponent<Button>();
                // The closure captures the loop-local btnUp, so each button passes itself and
                // __BtnUpLv looks up its slot by comparison.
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
            // Counts the unlocked slots of row 0 for the title, e.g. levels 1,0,2,0 give "2/4".
            for(int i = 0; i < gameData.AllBuildingLvList[0].Count; ++i)
            {
                if (gameData.AllBuildingLvList[0][i] > 0)
                {
                    count++;
                }
            }
            txtTitle.text = "检票（"+count+"/4)";

            for(int i = 0; i < 4; ++i)
            {
                lv = gameData.AllBuildingLvList[0][i];
                // Level 0 is the locked state: the price shown is the unlock cost from the "n_0"
                // row, with the lock icon and placeholder stats.
                if(lv == 0)
                {
                    txtLvList[i].text = "暂未解锁";
                    txtPriceList[i].text = ToolsManager.Instance.CoinToString(BinDataReader.GetJianPiaoConfigData(GetStringId(i)).UpPrice);
                    imgIconList[i].sprite = Resources.Load<Sprite>("UI/Icon/Lock");
                    imgIconList[i].SetNativeSize();
                    txtShouYiList[i].text = "???";
                    txtPassTimeList[i].text = "???";
                    txtSinglePriceList[i].text = "???";
                    btnUpList[i].transform.GetChild(0).GetComponent<Text>().text = "解锁";
                }
                else
                {
                    txtLvList[i].text = BinDataReader.GetJianPiaoConfigData(GetStringId(i)).Name + " Lv." + lv;
                    imgIconList[i].sprite = Resources.Load<Sprite>("UI/Icon/JianPiao_" + BinDataReader.GetJianPiaoConfigData(GetStringId(i)).Model);
                    imgIconList[i].SetNativeSize();
                    txtShouYiList[i].text = "$" + ToolsManager.Instance.CoinToString(BinDataReader.GetJianPiaoConfigData(GetStringId(i)).CoinMin) + "/min";
                    txtPassTimeList[i].text = BinDataReader.GetJianPiaoConfigData(GetStringId(i)).PassTime + "s/人";
                    txtSinglePriceList[i].text = "$" + ToolsManager.Instance.CoinToString(BinDataReader.GetJianPiaoConfigData(GetStringId(i)).PassPrice) + "/人";
                    btnUpList[i].transform.GetChild(0).GetComponent<Text>().text = "升级";
                    // Level 20 is the cap: the button is made non-interactable and the price text
                    // replaced, and this panel never enables it again.
                    if (lv == 20)
                    {
                        btnUpList[i].interactable = false;
                        txtPriceList[i].text = "已满级";
                    }
                    else
                    {
                        txtPriceList[i].text = ToolsManager.Instance.CoinToString(BinDataReader.GetJianPiaoConfigData(GetStringId(i)).UpPrice);
                    }
                }
                // Summed for every slot, locked ones through their level-0 row.
                ALLCoin += BinDataReader.GetJianPiaoConfigData(GetStringId(i)).CoinMin;
            }
            txtALLShouYi.text = "$" + ToolsManager.Instance.CoinToString(ALLCoin) + "/min";
            // Makes the income text on the main game panel shake.
            UIManager.Instance.GetPanel<Panel_Game>().TxtShouYiShake();
        }

        private void __BtnCloseClick()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn, false);
            UIManager.Instance.HidePanel<Panel_JianPiao>();
        }

        private void __BtnUpLv(Button btnUp)
        {
            // Remains 0 when no button in btnUpList matches.
            int index = 0;
            for(int i = 0; i < btnUpList.Count; ++i)
            {
                if(btnUp == btnUpList[i])
                {
                    index = i;
                }
            }
            // The cost is read from the current level's row; for a locked slot that is the unlock
            // price.
            long Price = BinDataReader.GetJianPiaoConfigData(GetStringId(index)).UpPrice;
            if(gameData.Coin >= Price)
            {
                ToolsManager.Instance.PlayAudio(AudioConst.upLv, false);
                // Coins and level change before the save so both are stored together; the redraw
                // afterwards uses the rows for the raised level.
                gameData.Coin -= Price;
                gameData.AllBuildingLvList[0][index]++;
                MainManager.Instance.SaveGameData();
                MainManager.Instance.JianPiaoKouUpModel(index);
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
            // Key format is 1-based slot, underscore, level: slot index 0 at level 4 gives "1_4".
            lv = gameData.AllBuildingLvList[0][id];
            return (id + 1) + "_" + lv;
        }

        protected override void _RemoveAtAll()
        {
            base._RemoveAtAll();
        }

    }
}
