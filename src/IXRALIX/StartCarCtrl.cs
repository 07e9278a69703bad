/*
 * Drives a looping car that brings people onto the map. Each round it sizes its load from building
 * unlocks, picks a look and drives in over 3 s. It then waits while the player is still new, drops
 * one person every 0.5 s while IsHaveJianPiaoKou is true, and drives off over 1 s. During that
 * new-player wait it keeps showing StartCar's hint on child 0 until a click on it clears the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
namespace IXRALIX
{
    public class StartCarCtrl : MonoBehaviour
    {
        public Transform[] PosArray;
        public int PeopleCount;
        private GameData gameData;
        public void Init() {
            gameData = MainManager.Instance.GetGameData();
            StartCoroutine("Run");
        }
        private IEnumerator Run() {
            while (true) {
                PeopleCount = 2;
                if (!gameData.isNewPlayer) {
                    PeopleCount = 4;
                    int lvCount = 0;
                    // Counts unlocked entries among the first four of row 0: one gives 4 people,
                    // two give 8, three give 12, four give 16, and none keeps the base of 4.
                    for (int i = 0; i < 4; i++) {
                        if (gameData.AllBuildingLvList[0][i] > 0) {
                            lvCount++;
                        }
                    }
                    switch (lvCount) {
                        case 1:
                            PeopleCount = 4;
                            break;
                        case 2:
                            PeopleCount = 8;
                            break;
                        case 3:
                            PeopleCount = 12;
                            break;
                        case 4:
                            PeopleCount = 16;
                            break;
                        default:
                            break;
                    }
                    // Any level of 0 anywhere clears the flag; with every building unlocked the
                    // load becomes 20.
                    bool isAllUnlocked = true;
                    for (int i = 0; i < gameData.AllBuildingLvList.Count; i++) {
                        for (int j = 0; j < gameData.AllBuildingLvList[i].Count; j++) {
                            if (gameData.AllBuildingLvList[i][j] == 0) {
                                isAllUnlocked = false;
                                break;
                            }
                        }
                    }
                    if (isAllUnlocked) {
                        PeopleCount = 20;
                    }
                }
                int modelIndex;
                if (PeopleCount >= 8) {
                    // Random.Range with integers excludes the upper bound, so loads of 8 or more
                    // use child 1, 2 or 3 at random, and smaller loads use child 0.
                    modelIndex = Random.Range(1, 4);
                } else {
                    modelIndex = 0;
                }
                for (int i = 0; i < 4; i++) {
                    transform.GetChild(i).gameObject.SetActive(i == modelIndex);
                }
                transform.position = PosArray[0].position;
                transform.DOMove(PosArray[1].position, 3f);
                yield return new WaitForSeconds(3f);
                while (gameData.isNewPlayer) {
                    //到岛的时候给个提示
                    transform.GetChild(0).GetComponent<StartCar>().NewPlayer(true);
                    yield return new WaitForSeconds(0.5f);
                }

                while (PeopleCount >= 1) {
                    if (MainManager.Instance.IsHaveJianPiaoKou()) {
                        MainManager.Instance.CreatePeople(transform.position, null);
                        PeopleCount--;
                    }
                    // The wait runs even when no person is created, so spawning is retried every
                    // 0.5 s until IsHaveJianPiaoKou returns true.
                    yield return new WaitForSeconds(0.5f);
                }
                transform.DOMove(PosArray[2].position, 1f);
                yield return new WaitForSeconds(1f);
            }

        }
    }
}
