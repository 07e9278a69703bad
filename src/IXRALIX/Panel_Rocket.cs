/*
 * Shows four rocket slots whose levels are stored in gameData.AllBuildingLvList[3]. Each slot is
 * looked up in the rocket config table by an index_level key, and the player can pay coins to
 * unlock or upgrade it. _OnInit caches the fixed widgets. _AddEvent collects the per-slot widgets
 * from the first four Grid children, wires their buttons and runs __UpdataUI, which fills
 * everything from the current levels. An upgrade deducts coins, raises the level, saves, updates
 * the scene model and redraws the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IXRALIX
{
    public class Panel_Rocket : BasePanel
    {
        private GameData gameData;
        Transform Grid;
        Button btnClose;
        Text txtTitle;
        List<Button> btnUpList;
        List<Text> txtLvList;
        List<Text> txtPriceList;
        List<Image> imgIconList;
        List<Text> txtShouYiList;
        List<Text> txtPassTimeList = new List<Text>();
        List<Text> txtSinglePriceList = new List<Text>();
        Text txtALLShouYi;
        /// <summary>
        /// count is the number of unlocked slots. lv is scratch state that both __UpdataUI and
        /// GetStringId overwrite.
        /// </summary>
        int count;
        int lv;
        public Panel_Rocket()
        {
            ABpath("Panel/Panel_Rocket");
        }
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
            // Slot i's widgets are appended to every list in the same order, so index i in each
            // list refers to Grid child i. The lambda captures its own btnUp, so each button
            // passes itself to __BtnUpLv.
            for (int i = 0; i < 4; i++)
            {
                Button btnUp = Grid.GetChild(i).Find("btnUp").GetComponent<Button>();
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

        void __UpdataUI()
        {
            count = 0;
            long ALLShouYi = 0;
            // A slot counts as unlocked when its level is above zero. For example, levels 2, 0, 5,
            // 0 give a title count of 2/4.
            for (int i = 0; i < gameData.AllBuildingLvList[3].Count; i++)
            {
                if (gameData.AllBuildingLvList[3][i] > 0)
                {
                    count += 1;
                }
            }
            txtTitle.text = "宇宙飞船（" + count + "/4)";

            for (int i = 0; i < 4; i++)
            {
                lv = gameData.AllBuildingLvList[3][i];
                // Level 0 is the locked state. The price shown is UpPrice from the level-0 config
                // entry, and the income, trip and per-person values are hidden.
                if (lv == 0)
                {
                    txtLvList[i].text = "暂未解锁";
                    txtPriceList[i].text = ToolsManager.Instance.CoinToString(BinDataReader.GetRocketConfigData(GetStringId(i)).UpPrice);
                    imgIconList[i].sprite = Resources.Load<Sprite>("UI/Icon/Lock");
                    imgIconList[i].SetNativeSize();

                    //火箭收益时间和单价
                    txtShouYiList[i].text = "???";
                    txtPassTimeList[i].text = "???";
                    txtSinglePriceList[i].text = "???";

                    btnUpList[i].transform.GetChild(0).GetComponent<Text>().text = "解锁";
                }
                else
                {
                    txtLvList[i].text = BinDataReader.GetRocketConfigData(GetStringId(i)).Name + " Lv." + lv;
                    imgIconList[i].sprite = Resources.Load<Sprite>("UI/Icon/Rocket_" + BinDataReader.GetRocketConfigData(GetStringId(i)).Model);
                    imgIconList[i].SetNativeSize();
                    txtShouYiList[i].text = "$" + ToolsManager.Instance.CoinToString(BinDataReader.GetRocketConfigData(GetStringId(i)).CoinMin) + "/min";
                    txtPassTimeList[i].text = BinDataReader.GetRocketConfigData(GetStringId(i)).PosCount + "人/趟";
                    txtSinglePriceList[i].text = "$" + ToolsManager.Instance.CoinToString(BinDataReader.GetRocketConfigData(GetStringId(i)).PeoplePrice) + "/人";

                    btnUpList[i].transform.GetChild(0).GetComponent<Text>().text = "升级";

                    // Level 20 is treated as the cap: the button is disabled and no next price is
                    // shown.
                    if (lv == 20)
                    {
                        btnUpList[i].interactable = false;
                        txtPriceList[i].text = "已满级";
                    }
                    else
                    {
                        txtPriceList[i].text = ToolsManager.Instance.CoinToString(BinDataReader.GetRocketConfigData(GetStringId(i)).UpPrice);
                    }
                }
                // The total adds CoinMin for all four slots, with locked slots contributing their
                // level-0 entry.
                ALLShouYi += BinDataReader.GetRocketConfigData(GetStringId(i)).CoinMin;
            }
            txtALLShouYi.text = "$" + ToolsManager.Instance.CoinToString(ALLShouYi) + "/min";
            // The main game panel's income text is shaken after every redraw, including the first
            // one when the panel opens.
            UIManager.Instance.GetPanel<Panel_Game>().TxtShouYiShake();
        }

        void __BtnCloseClick()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn);
            UIManager.Instance.HidePanel<Panel_Rocket>();
        }

        void __BtnUpLv(Button btnUp)
        {
            int id = 0;
            // The clicked slot is found by reference comparison with the stored buttons; a button
            // that matches none leaves id at slot 0.
            for (int i = 0; i < btnUpList.Count; i++)
            {
                if (btnUp == btnUpList[i])
                {
                    id = i;
                }
            }
            // The cost is UpPrice of the slot's current level, so unlocking uses the level-0
            // entry. With 500 coins and a price of 300, the upgrade goes through and 200 coins
            // remain.
            long price = BinDataReader.GetRocketConfigData(GetStringId(id)).UpPrice;
            if (gameData.Coin >= price)
            {
                ToolsManager.Instance.PlayAudio(AudioConst.upLv);
                gameData.Coin -= price;
                gameData.AllBuildingLvList[3][id] += 1;
                MainManager.Instance.SaveGameData();
                MainManager.Instance.RocketUpModel(id);
                __UpdataUI();
            }
            else
            {
                ToolsManager.Instance.PlayAudio(AudioConst.tips);
                Debug.Log("金币不足 无法升级建筑");
                ToolsManager.Instance.ShowTipsEffect("TipsItem", Vector3.zero, Const.tipList[0], false, null, null);
            }
        }


        /// <summary>
        /// Builds the config key from a 1-based slot number and the slot's current level; for
        /// example, slot 0 at level 3 gives 1_3. It also overwrites the lv field.
        /// </summary>
        string GetStringId(int id)
        {
            lv = gameData.AllBuildingLvList[3][id];
            return id + 1 + "_" + lv;
        }

        protected override void _RemoveAtAll()
        {
            base._RemoveAtAll();
        }

    }
}
