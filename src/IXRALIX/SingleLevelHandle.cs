/*
 * Gathers scene positions for the current level. __InitInfo finds the object named "Lv_" plus
 * currentLV and looks at each of its children. From EnemyPosList it collects the active children's
 * transforms into m_AllNormalTransList and shrinks each to zero scale. From CoinPoolPosList it
 * stores the active children's world positions in m_CoinPoolPosList. __ExitGame calls
 * MainManager.RemoveAtAll, then unloads unused Resources assets and forces a garbage collection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IXRALIX
{
    public class SingleLevelHandle
    {
        public List<Transform> m_AllNormalTransList;

        private MainMono Com;
        private Transform m_LvTrans;


        //副本组件列表
        private List<GameObject> m_FuGroupList;

        //机器人金币池列表
        private List<int> m_CoinPool_CoinCountList;
        private List<Vector3> m_CoinPoolPosList;


        public List<Transform> GetAllNormalTransList()
        {
            return this.m_AllNormalTransList;
        }


        public void SetCom(MainMono com)
        {
            __SetCom(com);
        }

        public void Init()
        {
            __Init();
        }

        public void EnterGame(int level)
        {
            __EnterGame(level);
        }

        public void ExitGame()
        {
            __ExitGame();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        #region 内部实现
        private void __Init()
        {


        }

        private void __EnterGame(int level)
        {


        }

        private void __InitInfo()
        {
            m_AllNormalTransList = new List<Transform>();

            m_FuGroupList = new List<GameObject>();

            m_CoinPool_CoinCountList = new List<int>();
            m_CoinPoolPosList = new List<Vector3>();


            // With currentLV 3 this looks up "Lv_3"; if no such object exists, the .transform
            // access throws.
            m_LvTrans = GameObject.Find("Lv_" + MainManager.Instance.GetGameData().currentLV).transform;


            foreach (Transform item in m_LvTrans)
            {
                // Every child of the level object must have EnemyPosList and CoinPoolPosList
                // children; Transform.Find returns null when one is missing.
                Transform enemyPosList = item.Find("EnemyPosList");
                for (int i = 0; i < enemyPosList.childCount; i++)
                {
                    // Inactive markers are left out, so disabling a marker in the scene removes it
                    // from the list.
                    if (enemyPosList.GetChild(i).gameObject.activeInHierarchy)
                    {
                        m_AllNormalTransList.Add(enemyPosList.GetChild(i));
                        // Zero scale hides the marker while the stored transform remains usable as
                        // a position.
                        enemyPosList.GetChild(i).localScale = Vector3.zero;
                    }
                }

                Transform CoinPoolPosList = item.Find("CoinPoolPosList");
                for (int i = 0; i < CoinPoolPosList.childCount; i++)
                {
                    if (CoinPoolPosList.GetChild(i).gameObject.activeInHierarchy)
                    {
                        // Vector3 is a struct, so this is a snapshot; moving the marker later does
                        // not change the stored position.
                        m_CoinPoolPosList.Add(CoinPoolPosList.GetChild(i).position);
                    }
                }
            }
        }


        private void __ExitGame()
        {
            MainManager.Instance.RemoveAtAll();
            // Runs after RemoveAtAll, so assets released by that call can be unloaded, and
            // GC.Collect then reclaims managed memory.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

        }


        private void __SetCom(MainMono com)
        {
            Com = com;
        }


        private void __RemoveAtAll()
        {

        }
        #endregion

    }


}
