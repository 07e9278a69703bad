/*
 * Shows two tabs of four upgradeable staff slots each, backed by the JianPiaoPeopleLvList and
 * AnJianPeopleLvList level lists in GameData. _OnInit caches transforms and creates most widget
 * lists. _AddEvent then fills the per-slot button and text lists from the first four children of
 * each Content transform, wires the listeners and draws everything through __UpdataUI. An upgrade
 * click resolves its slot index, spends coins, raises the level, saves, asks MainManager to update
 * the scene model and redraws both tabs. Config rows are looked up by slot and current level, so
 * every price and bonus shown belongs to the slot's present level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IXRALIX
{
    public class Panel_People : BasePanel
    {
        Button btnClose;

        Button btnJPPeople;
        Button btnAJPeople;
        Text txtJPPeople;
        Text txtAJPeople;

        GameData gameData;

        Transform Content_JP;
        Transform Content_AJ;

        GameObject panel_JP;
        GameObject panel_AJ;

        /// <summary>
        /// Per-slot widget lists, indexed 0 to 3 in the order of the Content children; index i here
        /// must match index i in the matching GameData level list.
        /// </summary>
        List<Button> btnUpJPList;
        List<Button> btnUpAJList;
        List<Text> txtJPLvList;
        List<Text> txtAJLvList;
        List<Text> txtJPPriceList;
        List<Text> txtAJPriceList;
        /// <summary>
        /// These four lists are created here when the panel is constructed, the other four in
        /// _OnInit; all eight are only filled in _AddEvent.
        /// </summary>
        List<Text> txtJPAddCoinList = new List<Text>();
        List<Text> txtAJAddCoinList = new List<Text>();
        List<Text> txtJPNameList = new List<Text>();
        List<Text> txtAJNameList = new List<Text>();

        ScrollRect scrollRectJianPiao;
        ScrollRect scrollRectAnJian;

        /// <summary>
        /// Scratch fields shared by __UpdataUI and the GetStringId helpers; each GetStringId call
        /// overwrites lv, so lv is only meaningful right after it is assigned.
        /// </summary>
        int count = 0;
        int lv;

        public Panel_People()
        {
            ABpath("Panel/Panel_People");
        }

        /// <summary>
        /// Must run before _AddEvent, because _AddEvent adds to the lists created here and reads
        /// Content_JP and Content_AJ.
        /// </summary>
        protected override void _OnInit()
        {
            btnUpJPList = new List<Button>();
            btnUpAJList = new List<Button>();
            txtJPLvList = new List<Text>();
            txtAJPriceList = new List<Text>();
            txtAJLvList = new List<Text>();
            txtJPPriceList = new List<Text>();

            // Coin and level values are read from and written to this object on every refresh and
            // upgrade.
            gameData = MainManager.Instance.GetGameData();

            btnClose = m_myTran.Find("panel/btnClose").GetComponent<Button>();

            btnJPPeople = m_myTran.Find("panel/imgBg/btnJPPeople").GetComponent<Button>();
            btnAJPeople = m_myTran.Find("panel/imgBg/btnAJPeople").GetComponent<Button>();
            txtJPPeople = btnJPPeople.transform.Find("txtJPPeople").GetComponent<Text>();
            txtAJPeople = btnAJPeople.transform.Find("txtAJPeople").GetComponent<Text>();

            Content_JP = m_myTran.Find("panel/imgBg/panel_JP/ScrollView/Viewport/Content_JP");
            Content_AJ = m_myTran.Find("panel/imgBg/panel_AJ/ScrollView/Viewport/Content_AJ");

            panel_JP = m_myTran.Find("panel/imgBg/panel_JP").gameObject;
            panel_AJ = m_myTran.Find("panel/imgBg/panel_AJ").gameObject;

            scrollRectJianPiao = m_myTran.Find("panel/imgBg/panel_JP/ScrollView").GetComponent<ScrollRect>();
            scrollRectAnJian = m_myTran.Find("panel/imgBg/panel_AJ/ScrollView").GetComponent<ScrollRect>();

        }


        protected override void _AddEvent()
        {
            base._AddEvent();

            btnClose.onClick.AddListener(__BtnCloseClick);

            // Needs Content_JP to have at least four children, each with btnUpPeople (holding
            // txtPrice), txtLv, txtAdd and txtName; GetChild throws if there are fewer children.
            for (int i = 0; i < 4; i++)
            {
                // btnUpJP is declared inside the loop body, so each listener captures its own
                // button rather than the last one; __BtnJPUpLv maps that button back to its slot
                // index.
                Button btnUpJP = Content_JP.GetChild(i).Find("btnUpPeople").GetComponent<Button>();
                btnUpJP.onClick.AddListener(() =>
                {
                    __BtnJPUpLv(btnUpJP);
                });
                btnUpJPList.Add(btnUpJP);
                txtJPLvList.Add(Content_JP.GetChild(i).Find("txtLv").GetComponent<Text>());
                txtJPPriceList.Add(Content_JP.GetChild(i).Find("btnUpPeople/txtPrice").GetComponent<Text>());
                txtJPAddCoinList.Add(Content_JP.GetChild(i).Find("txtAdd").GetComponent<Text>());
                txtJPNameList.Add(Content_JP.GetChild(i).Find("txtName").GetComponent<Text>());
            }
            // Same wiring for the AnJian slots; child order must match the order of
            // AnJianPeopleLvList.
            for (int i = 0; i < 4; i++)
            {
                Button btnUpAJ = Content_AJ.GetChild(i).Find("btnUpPeople").GetComponent<Button>();
                btnUpAJ.onClick.AddListener(() =>
                {
                    __BtnAJUpLv(btnUpAJ);
                });
                btnUpAJList.Add(btnUpAJ);
                txtAJLvList.Add(Content_AJ.GetChild(i).Find("txtLv").GetComponent<Text>());
                txtAJPriceList.Add(Content_AJ.GetChild(i).Find("btnUpPeople/txtPrice").GetComponent<Text>());
                txtAJAddCoinList.Add(Content_AJ.GetChild(i).Find("txtAdd").GetComponent<Text>());
                txtAJNameList.Add(Content_AJ.GetChild(i).Find("txtName").GetComponent<Text>());
            }


            btnJPPeople.onClick.AddListener(() =>
            {
                ToolsManager.Instance.PlayAudio(AudioConst.btn);
                __BtnJPPeopleClick();
            });
            btnAJPeople.onClick.AddListener(() =>
            {
                ToolsManager.Instance.PlayAudio(AudioConst.btn);
                __BtnAJPeopleClick();
            });

            // Runs only after all per-slot lists are filled; calling it earlier would index empty
            // lists.
            __UpdataUI();

        }

        /// <summary>
        /// index 0 opens the JianPiao tab and 1 the AnJian tab; any other index leaves both tabs
        /// unchanged. value is passed on to the chosen tab handler.
        /// </summary>
        public void OpenPanel(int index = 0, float value = 0)
        {
            __OpenPanel(index, value);
        }
        void __OpenPanel(int index, float value)
        {
            switch (index)
            {
                case 0:
                    __BtnJPPeopleClick(value);
                    break;
                case 1:
                    __BtnAJPeopleClick(value);
                    break;
            }
        }

        /// <summary>
        /// 检票员按钮点击
        /// </summary>
        void __BtnJPPeopleClick(float value = 0)
        {
            // Child 0 of each tab button acts as its selected marker, so this turns on the marker
            // of the clicked tab and turns off the other.
            btnJPPeople.transform.GetChild(0).gameObject.SetActive(true);
            btnAJPeople.transform.GetChild(0).gameObject.SetActive(false);

            panel_JP.SetActive(true);
            panel_AJ.SetActive(false);

            // Moves the scene camera toward the JianPiao area, passing 0.5 as the animation
            // argument, and sets the field of view to 60.
            ToolsManager.Instance.SetAnimCamera(new Vector3(-8.4f, 21.5f, -46.4f), 0.5f);
            ToolsManager.Instance.SetFieldOfView(60);


        }

        /// <summary>
        /// 安检员按钮点击
        /// </summary>
        void __BtnAJPeopleClick(float value = 0)
        {
            // Mirror of the JianPiao tab: swaps the markers and panels and moves the camera to a
            // different position.
            btnJPPeople.transform.GetChild(0).gameObject.SetActive(false);
            btnAJPeople.transform.GetChild(0).gameObject.SetActive(true);

            panel_JP.SetActive(false);
            panel_AJ.SetActive(true);

            ToolsManager.Instance.SetAnimCamera(new Vector3(6.6f, 21.5f, -32.7f), 0.5f);

            ToolsManager.Instance.SetFieldOfView(60);

        }





        void __UpdataUI()
        {
            // The header counts every entry above 0 in the whole list against a fixed denominator
            // of 4; levels {3, 0, 1, 0} give 2/4.
            count = 0;
            for (int i = 0; i < gameData.JianPiaoPeopleLvList.Count; i++)
            {
                if (gameData.JianPiaoPeopleLvList[i] > 0)
                {
                    count++;
                }
            }
            txtJPPeople.text = "检票员（" + count + "/4）";
            // Level 0 means locked: the price shown is UpPrice of that slot's level-0 row, which
            // is the unlock cost, while the bonus and name stay hidden.
            for (int i = 0; i < 4; i++)
            {
                lv = gameData.JianPiaoPeopleLvList[i];
                if (lv == 0)
                {
                    txtJPLvList[i].text = "暂未解锁";
                    txtJPPriceList[i].text = ToolsManager.Instance.CoinToString(BinDataReader.GetWorkerJianPiaoConfigData(GetStringId_JianPiao(i)).UpPrice);
                    txtJPAddCoinList[i].text = "???";
                    txtJPNameList[i].text = "???";
                    btnUpJPList[i].transform.GetChild(0).GetComponent<Text>().text = "解锁";
                }
                else
                {
                    txtJPLvList[i].text = "Lv." + lv;
                    // AddCoin is stored as a fraction and shown as a percentage; 0.05 is shown as
                    // +5%.
                    txtJPAddCoinList[i].text = "该通道收益+" + (BinDataReader.GetWorkerJianPiaoConfigData(GetStringId_JianPiao(i)).AddCoin * 100f) + "%";
                    txtJPNameList[i].text = BinDataReader.GetWorkerJianPiaoConfigData(GetStringId_JianPiao(i)).Name;
                    btnUpJPList[i].transform.GetChild(0).GetComponent<Text>().text = "升级";
                    // Level 20 is treated as the cap, so the button is disabled and the max-level
                    // text replaces the price.
                    if (lv == 20)
                    {
                        btnUpJPList[i].interactable = false;
                        txtJPPriceList[i].text = "已满级";
                    }
                    else
                    {
                        txtJPPriceList[i].text = ToolsManager.Instance.CoinToString(BinDataReader.GetWorkerJianPiaoConfigData(GetStringId_JianPiao(i)).UpPrice);
                    }
                }
            }


            // Same counting and slot layout for the AnJian tab, reading rows through
            // GetWorkerAnJianConfigData.
            count = 0;
            for (int i = 0; i < gameData.AnJianPeopleLvList.Count; i++)
            {
                if (gameData.AnJianPeopleLvList[i] > 0)
                {
                    count++;
                }
            }
            txtAJPeople.text = "安检员（" + count + "/4）";
            for (int i = 0; i < 4; i++)
            {
                lv = gameData.AnJianPeopleLvList[i];
                if (lv == 0)
                {
                    txtAJLvList[i].text = "暂未解锁";
                    txtAJPriceList[i].text = ToolsManager.Instance.CoinToString(BinDataReader.GetWorkerAnJianConfigData(GetStringId_AnJian(i)).UpPrice);
                    txtAJAddCoinList[i].text = "???";
                    txtAJNameList[i].text = "???";
                    btnUpAJList[i].transform.GetChild(0).GetComponent<Text>().text = "解锁";
                }
                else
                {
                    txtAJLvList[i].text = "Lv." + lv;
                    txtAJAddCoinList[i].text = "该通道收益+" + (BinDataReader.GetWorkerAnJianConfigData(GetStringId_AnJian(i)).AddCoin * 100f) + "%";
                    txtAJNameList[i].text = BinDataReader.GetWorkerAnJianConfigData(GetStringId_AnJian(i)).Name;
                    btnUpAJList[i].transform.GetChild(0).GetComponent<Text>().text = "升级";
                    if (lv == 20)
                    {
                        btnUpAJList[i].interactable = false;
                        txtAJPriceList[i].text = "已满级";
                    }
                    else
                    {
                        txtAJPriceList[i].text = ToolsManager.Instance.CoinToString(BinDataReader.GetWorkerAnJianConfigData(GetStringId_AnJian(i)).UpPrice);
                    }

                }
            }
        }


        void __BtnCloseClick()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn);
            UIManager.Instance.HidePanel<Panel_People>();
        }


        /// <summary>
        /// Finds the slot by comparing the clicked button with each list entry; id stays 0 if
        /// nothing matches.
        /// </summary>
        void __BtnJPUpLv(Button btnUp)
        {
            int id = 0;
            for (int j = 0; j < btnUpJPList.Count; j++)
            {
                if (btnUp == btnUpJPList[j])
                {
                    id = j;
                }
            }
            // The price comes from the current level's row; upgrading slot index 1 from level 2
            // reads key "2_2".
            long price = BinDataReader.GetWorkerJianPiaoConfigData(GetStringId_JianPiao(id)).UpPrice;
            if (gameData.Coin >= price)
            {
                ToolsManager.Instance.PlayAudio(AudioConst.upLv);
                // Order matters: pay and raise the level, then save, then update the scene model
                // for slot id.
                gameData.Coin -= price;
                gameData.JianPiaoPeopleLvList[id]++;
                MainManager.Instance.SaveGameData();
                MainManager.Instance.JianPiaoPeopleUpModel(id);
            }
            else
            {
                ToolsManager.Instance.PlayAudio(AudioConst.tips);
                ToolsManager.Instance.ShowTipsEffect("TipsItem", Vector3.zero, Const.tipList[0]);
            }
            // Redraws both tabs whether or not the purchase went through.
            __UpdataUI();
        }
        /// <summary>
        /// Mirror of __BtnJPUpLv for the AnJian slots, AnJianPeopleLvList and AnJianPeopleUpModel.
        /// </summary>
        void __BtnAJUpLv(Button btnUp)
        {
            int id = 0;
            for (int j = 0; j < btnUpAJList.Count; j++)
            {
                if (btnUp == btnUpAJList[j])
                {
                    id = j;
                }
            }
            long price = BinDataReader.GetWorkerAnJianConfigData(GetStringId_AnJian(id)).UpPrice;
            if (gameData.Coin >= price)
            {
                ToolsManager.Instance.PlayAudio(AudioConst.upLv);
                gameData.Coin -= price;
                gameData.AnJianPeopleLvList[id]++;
                MainManager.Instance.SaveGameData();
                MainManager.Instance.AnJianPeopleUpModel(id);
            }
            else
            {
                ToolsManager.Instance.PlayAudio(AudioConst.tips);
                ToolsManager.Instance.ShowTipsEffect("TipsItem", Vector3.zero, Const.tipList[0]);
            }
            __UpdataUI();
        }


        /// <summary>
        /// Builds the config key from the 1-based slot number and the current level: slot index 0
        /// at level 3 gives "1_3". It also overwrites the shared lv field with that level.
        /// </summary>
        string GetStringId_JianPiao(int id)
        {
            lv = gameData.JianPiaoPeopleLvList[id];
            return (id + 1) + "_" + lv;
        }
        string GetStringId_AnJian(int id)
        {
            lv = gameData.AnJianPeopleLvList[id];
            return (id + 1) + "_" + lv;
        }




        protected override void _RemoveAtAll()
        {
            base._RemoveAtAll();
        }
    }
}
