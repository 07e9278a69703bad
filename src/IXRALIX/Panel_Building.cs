/*
 * Shows the level of one building chosen through Init and raises it by one, up to 4, when asked.
 * Init stores the row index, slot id and scene building, then redraws. __BtnUpLv saves the data
 * and asks that building to rebuild its model.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IXRALIX
{
    /// <summary>
    /// 建筑物等级查看
    /// </summary>
    public class Panel_Building : BasePanel
    {
        private Button btnClose;
        private Button btnUpLv;

        private Text txtLv;

        private GameData gameData;
        private BuildingBase buildingBase;

        /// <summary>
        /// Row of AllBuildingLvList; id below is the slot inside that row.
        /// </summary>
        private int index;
        private int id;

        public void Init(int index, int id, BuildingBase buildingBase)
        {
            this.index = index;
            this.id = id;
            this.buildingBase = buildingBase;
            __UpdataUI();
        }

        public Panel_Building() { ABpath("Panel/Panel_Building"); }

        protected override void _OnInit()
        {
            gameData = MainManager.Instance.GetGameData();
            btnClose = m_myTran.Find("panel/imgBg/btnClose").GetComponent<Button>();
            btnUpLv = m_myTran.Find("panel/imgBg/btnUpLv").GetComponent<Button>();
            txtLv = m_myTran.Find("panel/imgBg/txtLv").GetComponent<Text>();

            // Until Init runs, index and id are both 0, so this shows entry [0][0].
            __UpdataUI();
        }

        protected override void _AddEvent()
        {
            base._AddEvent();
            btnClose.onClick.AddListener(__BtnCloseClick);
            btnUpLv.onClick.AddListener(__BtnUpLv);
        }

        //刷新UI
        private void __UpdataUI()
        {
            txtLv.text = "等级：" + gameData.AllBuildingLvList[index][id];
        }
        /// <summary>
        /// 关闭
        /// </summary>
        private void __BtnCloseClick()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn, false);
            UIManager.Instance.HidePanel<Panel_Building>();
        }

        /// <summary>
        /// 升级
        /// </summary>
        private void __BtnUpLv()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn, false);
            // Levels stop at 4, and raising one costs no coins.
            if (gameData.AllBuildingLvList[index][id] < 4)
            {
                gameData.AllBuildingLvList[index][id]++;
            }
            // Saving, redrawing and the model rebuild run even when the level was already 4.
            MainManager.Instance.SaveGameData();
            __UpdataUI();
            buildingBase.InitModeData();
        }

        protected override void _RemoveAtAll()
        {
            base._RemoveAtAll();
        }
    }
}
