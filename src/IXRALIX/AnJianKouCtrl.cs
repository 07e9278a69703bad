/*
 * Runs one checkpoint station where people queue. A person who enters the trigger while the
 * station is idle and first in the queue starts a timed pass. After PassTime the station shows a
 * coin tip and then retries every half second to hand that person on to a waiting car position.
 * Config rows come from BinDataReader, keyed by "id+1_level", with the station level from
 * AllBuildingLvList[1] and the worker level from AnJianPeopleLvList. The building state acts as a
 * lock: work while a person is processed and noWork once they are handed on, so only one person
 * passes at a time.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace IXRALIX
{
    /// <summary>
    /// 安检口控制类
    /// </summary>
    public class AnJianKouCtrl : NotMoveBuildingBase
    {
        /// <summary>
        /// Seconds a person spends in the pass; read from config in InitModeData and UpMode, and
        /// used for both the Invoke delay and the tip duration.
        /// </summary>
        public float PassTime;

        public Text txtLv;

        /// <summary>
        /// Builds the config key from the 0-based id and the stored level, so id 0 at level 3 gives
        /// "1_3".
        /// </summary>
        private string GetStringId(int id)
        {
            var lv = gameData.AllBuildingLvList[1][id];
            return (id+1) + "_" + lv;
        }

        /// <summary>
        /// 初始化等级数据
        /// </summary>
        public override void InitModeData()
        {
            // The level is read straight from gameData here, so the key is current even before
            // base.InitModeData refreshes Lv.
            this.PassTime = BinDataReader.GetAnJianConfigData(GetStringId(id)).PassTime;
            base.InitModeData();

            // All model variants are hidden first so that only one child stays active: child 0 for
            // level 0 and child 1 for any higher level.
            for (int i = 0; i < ModelTra.childCount; i++)
            {
                ModelTra.GetChild(i).gameObject.SetActive(false);
            }
            if (Lv == 0)
            {
                ModelTra.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                ModelTra.GetChild(1).gameObject.SetActive(true);
            }
            txtLv.text = "Lv." + Lv;
        }

        public override void UpMode()
        {
            PassTime = BinDataReader.GetAnJianConfigData(GetStringId(id)).PassTime;
            base.UpMode();
            for (int i = 0; i < ModelTra.childCount; i++)
            {
                ModelTra.GetChild(i).gameObject.SetActive(false);
            }
            if (Lv == 0)
            {
                ModelTra.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                // Starting at zero scale lets the 0.4 second OutBack scale-up play as the upgrade
                // animation.
                ModelTra.GetChild(1).localScale = Vector3.zero;
                ModelTra.GetChild(1).gameObject.SetActive(true);
                ModelTra.GetChild(1).DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
            }
            txtLv.text = "Lv." + Lv;
            ToolsManager.Instance.ShowEffectPool("CreateTX", transform.position, Vector3.zero, 3);
        }

        public void AnJianStart(SinglePeopleCtrl peopleCtrl)
        {
            // Stored so IntoNext knows whom to pass on; OnTriggerEnter only calls this in noWork,
            // and the state switches to work on the next line.
            this.CurrentPeopleCtrl = peopleCtrl;

            ChangeState(BuildingState.work);
            // Invoke by name calls AnJianEnd after PassTime seconds, so renaming that method stops
            // it from being called.
            Invoke("AnJianEnd", this.PassTime);
            MainManager.Instance.CreateTip(this.transform, Vector3.up * 1.5f + this.transform.right * 1.8f, TipType.sld, 0, this.PassTime);
        }

        void AnJianEnd()
        {
            StartCoroutine("IntoNext");
            // The reward is PassPrice raised by the worker's AddCoin fraction and then truncated:
            // PassPrice 100 with AddCoin 0.25 gives 125.
            var price = (long)(BinDataReader.GetAnJianConfigData(GetStationStringId(this.id)).PassPrice * (1 + BinDataReader.GetWorkerAnJianConfigData(GetWorkerStringId(this.id)).AddCoin));
            MainManager.Instance.CreateTip(this.transform, Vector3.up * 1.5f + this.transform.right * 1.8f, TipType.coin, price, 1.5f);
            ToolsManager.Instance.ShowEffectPool("CoinTX", this.transform.position + Vector3.up * 2.2f + this.transform.right * 1.8f, Vector3.zero, 3);
        }

        private string GetStationStringId(int id)
        {
            var lv = gameData.AllBuildingLvList[1][id];
            return (id + 1) + "_" + lv;
        }

        private string GetWorkerStringId(int id)
        {
            var lv = gameData.AnJianPeopleLvList[id];
            return (id + 1) + "_" + lv;
        }

        public override void ToForward()
        {
            // The first 12 people stand on their own numbered points; later ones get a random
            // point from index 3 up to, but not including, Count-3, since integer Random.Range
            // excludes its maximum.
            for (int i = 0; i < this.WaitPeopleList.Count; i++)
            {
                if (i >= 12)
                {
                    Transform newP = waitPoints.GetChild(UnityEngine.Random.Range(3, this.WaitPeopleList.Count - 3));
                    this.WaitPeopleList[i].SetRandomEndPos(newP);
                }
                else
                {
                    this.WaitPeopleList[i].SetEndPos(waitPoints.GetChild(i));
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only the queue head can start a pass, and only while the station is idle; anyone
            // else walking through the trigger is ignored.
            if (other.tag == "people")
            {
                if (buildingState == BuildingState.noWork)
                {
                    SinglePeopleCtrl peopleCtrl = MainManager.Instance.GetSinglePeopleCtrl(other.gameObject);
                    bool isFirst = false;
                    if (this.WaitPeopleList.Count > 0)
                    {
                        if (this.WaitPeopleList[0] == peopleCtrl)
                        {
                            isFirst = true;
                        }
                    }
                    if (isFirst)
                    {
                        AnJianStart(peopleCtrl);
                    }
                }
            }
        }

        IEnumerator IntoNext()
        {
            // Polls every 0.5 seconds until MainManager finds a waiting car position; until then
            // the station stays in work and the person stays at the head of the queue.
            while (true)
            {
                if (MainManager.Instance.FindWaitCarPos(CurrentPeopleCtrl))
                {
                    CurrentPeopleCtrl.ChangeState(PeopleState.three);
                    ChangeState(BuildingState.noWork);
                    this.WaitPeopleList.Remove(CurrentPeopleCtrl);
                    // Stopping by string works because this coroutine was started by string, which
                    // Unity requires for a by-name stop.
                    StopCoroutine("IntoNext");
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        public override void OnMouseUpAsButton()
        {
            // Clicks are ignored during the new-player flow and when the pointer is over UI.
            if (gameData.isNewPlayer) return;
            if (MainManager.Instance.IsEnterUICheck()) return;
            MainManager.Instance.ShowAnJianPanel();
        }
    }
}
