/*
 * Building that owns the railway car and passes its own level on to it. Level 0 hides the car and
 * shows model child 0 with a red message; any higher level shows child 1 and passes Lv to
 * RailwayCtrl.UpdateModeData. Init calls base.Init before railwayCtrl.Init, so the car's parts are
 * built before it receives txtInfo.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace IXRALIX
{
    //铁路建筑
    public class RailwayStationCtrl : BuildingBase
    {
        public RailwayCtrl railwayCtrl;

        public Text txtLv;
        public Text txtInfo;
        public GameObject model;

        public override void Init()
        {
            base.Init();
            railwayCtrl.Init(txtInfo);
        }

        public override void InitModeData()
        {
            base.InitModeData();
            if (Lv == 0)
            {
                // At level 0 txtLv is left untouched; only the info text turns red.
                txtInfo.text = "请先解锁";
                txtInfo.color = Color.red;
                railwayCtrl.gameObject.SetActive(false);
            }
            else
            {
                txtLv.text = "Lv." + this.Lv;
                txtLv.color = Color.white;
                railwayCtrl.gameObject.SetActive(true);
                railwayCtrl.UpdateModeData(Lv);
            }
            if (Lv == 0)
            {
                model.transform.GetChild(0).gameObject.SetActive(true);
                model.transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                model.transform.GetChild(0).gameObject.SetActive(false);
                model.transform.GetChild(1).gameObject.SetActive(true);
            }
        }
        public override void UpMode()
        {
            base.UpMode();
            // Both calls pass the new level; with the car idle each one rebuilds the parts, and
            // during a run each only sets isLvUp.
            railwayCtrl.UpdateModeData(this.Lv,true);
            txtLv.text = "Lv." + this.Lv;
            txtLv.color = Color.white;
            ToolsManager.Instance.ShowEffectPool("CreateTX", transform.position, Vector3.zero, 3);
            model.transform.GetChild(0).gameObject.SetActive(false);
            model.transform.GetChild(1).gameObject.SetActive(true);

            // The car is activated here because InitModeData hid it if the building started at
            // level 0.
            railwayCtrl.gameObject.SetActive(true);
            railwayCtrl.UpdateModeData(Lv);
            // Child 1 pops in from zero scale over 0.4 seconds with OutBack.
            model.transform.GetChild(1).localScale = Vector3.zero;
            model.transform.GetChild(1).gameObject.SetActive(true);
            model.transform.GetChild(1).DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
        }

        public override void OnMouseUpAsButton()
        {
            // Only UI blocking is checked before the railway panel opens.
            if (MainManager.Instance.IsEnterUICheck()) return;
            MainManager.Instance.ShowRailwayPanel();
        }
    }
}
