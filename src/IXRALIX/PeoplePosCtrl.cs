/*
 * Handles a worker post whose level comes from a per-type worker list in GameData instead of
 * AllBuildingLvList, so it overrides Init without the base lookup. It shows child 1 while locked
 * at level 0 and child 2 once unlocked. A click opens the people panel with an argument chosen by
 * the worker type.
 */
using DG.Tweening;
using UnityEngine;

namespace IXRALIX
{
    //等级特殊的
    public class PeoplePosCtrl : BuildingBase
    {
        /// <summary>
        /// Chooses which GameData list supplies Lv; any other value leaves Lv unchanged.
        /// </summary>
        public WorkerType workerType;

        public override void Init()
        {
            // base.Init is not called because it would read AllBuildingLvList[index][id]; gameData
            // is set here so UpMode and clicks can use it.
            this.gameData = MainManager.Instance.GetGameData();
            switch (this.workerType)
            {
                case WorkerType.JianPiao:
                    this.Lv = gameData.JianPiaoPeopleLvList[id];
                    break;
                case WorkerType.AnJian:
                    this.Lv = gameData.AnJianPeopleLvList[id];
                    break;
                default:
                    break;
            }
            InitModeData();
        }

        public override void InitModeData()
        {
            if (this.Lv > 0)
            {
                this.buildingState = BuildingState.noWork;
                this.transform.GetChild(1).gameObject.SetActive(false);
                this.transform.GetChild(2).gameObject.SetActive(true);
            }
            else
            {
                this.buildingState = BuildingState.locking;
                this.transform.GetChild(1).gameObject.SetActive(true);
                this.transform.GetChild(2).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Always swaps to child 2 with a 0.4 second OutBack scale-up, whatever the level, and
        /// leaves buildingState as it was.
        /// </summary>
        public override void UpMode()
        {
            switch (this.workerType)
            {
                case WorkerType.JianPiao:
                    this.Lv = gameData.JianPiaoPeopleLvList[id];
                    break;
                case WorkerType.AnJian:
                    this.Lv = gameData.AnJianPeopleLvList[id];
                    break;
                default:
                    break;
            }

            this.transform.GetChild(1).gameObject.SetActive(false);
            this.transform.GetChild(2).localScale = Vector3.zero;
            this.transform.GetChild(2).gameObject.SetActive(true);
            this.transform.GetChild(2).DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
        }

        //当特殊建筑被点击
        public override void OnMouseUpAsButton()
        {
            // New-player mode blocks the click before the UI check and the button sound.
            if (gameData.isNewPlayer) return;

            //ui遮挡判断
            if (MainManager.Instance.IsEnterUICheck()) return;

            ToolsManager.Instance.PlayAudio(AudioConst.btn);

            switch (this.workerType)
            {
                case WorkerType.JianPiao:
                    // The first argument is 0 for JianPiao and 1 for AnJian; the second is id
                    // divided by 3 as a float, so id 2 gives about 0.667.
                    UIManager.Instance.ShowPanel<Panel_People>(panelLevel.Normal).OpenPanel(0, this.id / 3.0f);
                    break;
                case WorkerType.AnJian:
                    UIManager.Instance.ShowPanel<Panel_People>(panelLevel.Normal).OpenPanel(1, this.id / 3.0f);
                    break;

                default:
                    break;
            }
        }
    }
}
