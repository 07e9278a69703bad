/*
 * Runs a rocket building that collects passengers, launches when full and pays out. GetOnRocket
 * books people while the rocket is idle, and OnTriggerEnter counts a booked person as boarded when
 * they reach it. Once both counts reach MaxPeopleCount the rocket flies, passes the booked people
 * to RemoveUsePeopleDic, shows a coin tip and tweens back into place. Model's child 0 is the
 * locked look, children 1 and 2 are the two model looks, and child 3 shows only in flight. A
 * level-up during flight is held back until ResetRocket.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
namespace IXRALIX
{
	public class RocketCtrl : BuildingBase
	{
		public List<SinglePeopleCtrl> rocketPeopleList = new List<SinglePeopleCtrl> ();
		public int MaxPeopleCount;
		public Vector3 v3Start;
		public Transform Model;
		public Text txtLv;
		public Text txtInfo;
		/// <summary>
		/// Booked people who have actually reached the rocket; reset to 0 on Init and after each
		/// flight.
		/// </summary>
		private int GetOnPeopleCount;
		private bool isLvUp;
		public override void Init () {
			v3Start = Model.transform.position;
			base.Init ();
			GetOnPeopleCount = 0;
			Model.GetChild (3).gameObject.SetActive (false);
		}
		public override void InitModeData () {
			base.InitModeData ();
			__UpdataMode ();
		}
		public override void UpMode () {
			base.UpMode ();
			txtLv.text = "Lv." + Lv;
			// While the rocket is flying only a flag is set; ResetRocket applies the model swap
			// and effect after landing.
			if (buildingState == BuildingState.work) {
				isLvUp = true;
				return;
			}
			__UpdataMode ();
			ToolsManager.Instance.ShowEffectPool ("CreateTX", transform.position, Vector3.zero, 3, null, null);
		}
		private void __UpdataMode () {
			int modelLv = BinDataReader.GetRocketConfigData (GetStringId (id)).Model;
			// A model value of 0 in the config means the level is locked: only the locked look is
			// shown and MaxPeopleCount is left as it was.
			if (modelLv == 0) {
				txtLv.text = "<color=red>未解锁</color>";
				txtInfo.text = "<color=red>请先解锁</color>";
				Model.GetChild (0).gameObject.SetActive (true);
				Model.GetChild (1).gameObject.SetActive (false);
				Model.GetChild (2).gameObject.SetActive (false);
				return;
			}
			txtLv.text = "Lv." + Lv;
			MaxPeopleCount = BinDataReader.GetRocketConfigData (GetStringId (id)).PosCount;
			string str = "准备中(" + rocketPeopleList.Count + "/" + MaxPeopleCount + ")";
			txtInfo.text = "<color=white>" + str + "</color>";
			Model.GetChild (0).gameObject.SetActive (false);
			if (modelLv == 1) {
				Model.GetChild (2).gameObject.SetActive (false);
				Model.GetChild (1).transform.localScale = Vector3.zero;
				Model.GetChild (1).gameObject.SetActive (true);
				// The chosen look pops in from zero scale over 0.4 s.
				Model.GetChild (1).transform.DOScale (Vector3.one, 0.4f).SetEase (Ease.OutBack);
			} else {
				Model.GetChild (1).gameObject.SetActive (false);
				Model.GetChild (2).transform.localScale = Vector3.zero;
				Model.GetChild (2).gameObject.SetActive (true);
				Model.GetChild (2).transform.DOScale (Vector3.one, 0.4f).SetEase (Ease.OutBack);
			}
		}
		private string GetStringId (int id) {
			// Row 3 of the level table holds rocket levels; index 0 at level 2 gives the id 1_2.
			int lv = gameData.AllBuildingLvList [3] [id];
			return (id + 1) + "_" + lv;
		}
		public void GetOnRocket (SinglePeopleCtrl singlePeopleCtrl) {
			if (buildingState == BuildingState.noWork) {
				rocketPeopleList.Add (singlePeopleCtrl);
			}
		}
		private void RocketFly () {
			txtInfo.text = "<color=green>飞行中</color>";
			buildingState = BuildingState.work;
			ToolsManager.Instance.PlayAudio (1, false);
			ToolsManager.Instance.PlayAudio (2, false);
			Model.GetChild (3).gameObject.SetActive (true);
			for (int i = 0; i < rocketPeopleList.Count; i++) {
				MainManager.Instance.RemoveUsePeopleDic (rocketPeopleList [i]);
			}
			rocketPeopleList.Clear ();
			// Rises 10000 units over 15 s, then reappears 20 units below the start and climbs back
			// in 1 s before ResetRocket runs.
			Model.transform.DOMove (transform.position + Vector3.up * 10000, 15f).SetEase (Ease.InCubic).OnComplete (delegate () {
				Model.GetChild (3).gameObject.SetActive (false);
				Model.transform.position = v3Start + Vector3.up * -20f;
				Model.transform.DOMove (v3Start, 1f).OnComplete (delegate () {
					ResetRocket ();
				});
			});
			// Payout is the per-person price times the full seat count, shown as soon as the
			// rocket launches and not on landing.
			long sum = BinDataReader.GetRocketConfigData (GetStationStringId (id)).PeoplePrice * MaxPeopleCount;
			MainManager.Instance.CreateTip (transform, Vector3.up * 6, TipType.bigCoin, sum);
		}
		private string GetStationStringId (int id) {
			int lv = gameData.AllBuildingLvList [3] [id];
			return (id + 1) + "_" + lv;
		}
		public void ResetRocket () {
			string str = "准备中(" + rocketPeopleList.Count + "/" + MaxPeopleCount + ")";
			txtInfo.text = "<color=white>" + str + "</color>";
			buildingState = BuildingState.noWork;
			GetOnPeopleCount = 0;
			Model.transform.position = v3Start;
			if (isLvUp) {
				__UpdataMode ();
				ToolsManager.Instance.ShowEffectPool ("CreateTX", transform.position, Vector3.zero, 3, null, null);
				isLvUp = false;
			}
		}
		private void OnTriggerEnter (Collider other) {
			if (other.tag == "people") {
				if (buildingState == BuildingState.noWork) {
					SinglePeopleCtrl spi = MainManager.Instance.GetSinglePeopleCtrl (other.gameObject);
					bool isHaveSpi = false;
					//判断是否存在这个人
					for (int i = 0; i < rocketPeopleList.Count; i++) {
						if (spi == rocketPeopleList [i]) {
							isHaveSpi = true;
							break;
						}
					}
					if (isHaveSpi) {
						GetOnPeopleCount++;
						spi.DisablePeopleObj ();
						string str = "准备中(" + GetOnPeopleCount + "/" + MaxPeopleCount + ")";
						txtInfo.text = "<color=white>" + str + "</color>";
					}
					// Both counts must match, so the rocket waits until every booked person has
					// arrived, not only been booked.
					if (rocketPeopleList.Count == MaxPeopleCount && GetOnPeopleCount == MaxPeopleCount) {
						RocketFly ();
					}
				}
			}
		}
		public override void OnMouseUpAsButton () {
		}
	}
}
