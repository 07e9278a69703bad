/*
 * Controls level flow through other managers. EnterGame shows Panel_Game through UIManager, but
 * only when game data does not mark a new player. ExitGame clears effects through ToolsManager and
 * calls MainManager.RemoveAtAll. EnterNext and RestartGame both exit and then re-enter, so here
 * they act the same. Reset writes 1 to the CurLevel PlayerPrefs key, and RemoveAtAll destroys
 * m_LvObj when it is set.
 */
using UnityEngine;
using DG.Tweening;
namespace IXRALIX
{
    public class LevelHandle
    {
        // 当前关卡数

        public int CurLevel;

        public GameObject m_LvObj;
        private MainMono Com;

        public void SetCom(MainMono com)
        {
            __SetCom(com);
        }

        public void Init()
        {
            __Init();
        }

        public void ExitGame()
        {
            __ExitGame();
        }

        public void EnterGame()
        {
            __EnterGame();
        }

        public void EnterNext()
        {
            __EnterNext();
        }
        public void RestartGame()
        {
            __RestartGame();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public void ToWin(bool bo)
        {
            __ToWin(bo);
        }

        public void ToFailed()
        {
            __ToFailed();
        }

        public void Reset()
        {
            __Reset();
        }
        #region 内部实现

        private void __Init()
        {
        }

        private void __SetCom(MainMono com)
        {
            Com = com;
        }


        private void __EnterGame()
        {
            // For a new player nothing happens, so no panel is shown.
            if (MainManager.Instance.GetGameData().isNewPlayer)
            {
                
            }
            else
            {
                UIManager.Instance.ShowPanel<Panel_Game>();
            }
        }
        // 进入下一关
        private void __EnterNext()
        {
            // Exiting first means MainManager.RemoveAtAll and effect cleanup run before Panel_Game
            // is shown again.
            __ExitGame();
            __EnterGame();
        }


        // 重开
        private void __RestartGame()
        {
            __ExitGame();
            __EnterGame();
        }

        // 退出关卡
        private void __ExitGame()
        {
            ToolsManager.Instance.RemoveAtAllEffect();
            MainManager.Instance.RemoveAtAll();
        }

        // 得到当前关卡
        private int __GetCurLevel()
        {
            // CurLevel is refreshed from game data each time this is called.
            CurLevel = MainManager.Instance.GetGameData().currentLV;
            return CurLevel;
        }



        private void __ToWin(bool bo)
        {

        }

        private void __ToFailed()
        {


        }

        private void __RemoveAtAll()
        {
            // Unity's bool conversion is false for both null and destroyed objects, so a missing
            // or already-destroyed level object is skipped.
            if (m_LvObj)
            {
                ToolsManager.Instance.DestroyObj(m_LvObj);
            }
        }

        private void __Reset()
        {
            // 重置关卡
            PlayerPrefs.SetInt("CurLevel", 1);
        }
        #endregion
    }
}
