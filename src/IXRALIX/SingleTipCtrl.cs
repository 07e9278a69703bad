/*
 * Drives one reusable floating tip over a world-space target. CreateTip loads the tip prefab on
 * first use or reactivates it, shows only the child matching the tip type and places it on the
 * canvas at the target's converted position. It then schedules __Recycle after the given time.
 * Each Updata call moves the tip to follow its target, with coin tips also drifting upward, and
 * recycles early once the target is inactive. Recycling cancels the pending delay, hides the
 * object and hands this controller back to MainManager's tip pool.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace IXRALIX
{
    public class SingleTipCtrl
    {
        private MainMono Com;
        private GameObject m_Obj;
        private Transform m_Parent;
        private RectTransform m_Tra;
        private Transform m_target;
        private TipType m_TipType;
        float m_Time;
        Vector3 offset;
        float up;
        /// <summary>
        /// Handle returned by DelayCall, kept so that an early recycle can cancel the pending one.
        /// </summary>
        strDelay delay;

        Text txtWord;
        Text txtCoin;
        Text txtBigCoin;
        Image imgSld;

        public void SetCom(MainMono com)
        {
            Com = com;
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public void CreateTip(Transform target, Vector3 pos, TipType id, long gold, float time = 3)
        {
            __CreateTip(target, pos, id, gold, time);
        }

        public void Updata()
        {
            __Updata();
        }

        private void __Init()
        {
            // Children 0, 2, 3 and 4 hold the word, progress, coin and big-coin widgets. __Init
            // runs on every CreateTip and resets the progress fill to zero.
            txtWord = m_Tra.GetChild(0).Find("txtWord").GetComponent<Text>();
            txtCoin = m_Tra.GetChild(3).Find("txtCoin").GetComponent<Text>();
            txtBigCoin = m_Tra.GetChild(4).Find("txtBigCoin").GetComponent<Text>();
            imgSld = m_Tra.GetChild(2).Find("imgSld").GetComponent<Image>();
            imgSld.fillAmount = 0;
        }

        private void __AddEvent()
        {
        }

        private void __CreateTip(Transform target, Vector3 pos, TipType id, long gold, float time = 3)
        {
            m_Parent = UIManager.Instance.Com.m_tranCanvas.Find("PeopleTips");
            m_TipType = id;
            m_target = target;
            m_Time = time;
            offset = pos;

            if (m_Obj == null)
            {
                // The object is created once per controller and reused afterwards; m_Tra is cached
                // only when the object is created.
                m_Obj = ToolsManager.Instance.ResourcesLoad("UI/TipItem", Vector3.zero, Quaternion.identity, m_Parent);
                m_Tra = m_Obj.GetComponent<RectTransform>();
            }
            else
            {
                m_Obj.SetActive(true);
            }

            // All children are hidden, and only the one whose index equals the TipType value is
            // shown.
            for (int i = 0; i < m_Tra.childCount; i++)
            {
                m_Tra.GetChild(i).gameObject.SetActive(false);
            }
            m_Tra.GetChild((int)id).gameObject.SetActive(true);

            __Init();

            //UI相机转换坐标
            m_Tra.anchoredPosition = ToolsManager.Instance.GetV2ByWorldPos(m_target.position + offset);

            switch (m_TipType)
            {
                case TipType.biaoQing:
                    for (int i = 0; i < m_Tra.GetChild((int)id).childCount; i++)
                    {
                        m_Tra.GetChild((int)id).GetChild(i).gameObject.SetActive(false);
                    }
                    // A target that is running and not random gets expression child 0 or 1,
                    // otherwise child 2 or 3, because Random.Range with ints excludes its upper
                    // bound.
                    if (MainManager.Instance.GetSinglePeopleCtrl(target.gameObject).IsRun && !MainManager.Instance.GetSinglePeopleCtrl(target.gameObject).isRandom)
                    {
                        m_Tra.GetChild((int)id).GetChild(UnityEngine.Random.Range(0, 2)).gameObject.SetActive(true);
                    }
                    else
                    {
                        m_Tra.GetChild((int)id).GetChild(UnityEngine.Random.Range(2, 4)).gameObject.SetActive(true);
                    }
                    break;
                case TipType.sld:
                    // The progress fill tweens from 0 to 1 over the tip's full lifetime.
                    imgSld.DOFillAmount(1, time);
                    break;
                case TipType.coin:
                    txtCoin.text = "+$" + ToolsManager.Instance.CoinToString(gold);
                    // Coin and big-coin tips credit the amount to the player when the tip is
                    // created, not when it disappears.
                    MainManager.Instance.GetCoin(gold);
                    break;
                case TipType.bigCoin:
                    txtBigCoin.text = "+$" + ToolsManager.Instance.CoinToString(gold);
                    MainManager.Instance.GetCoin(gold);
                    break;
                case TipType.word:
                    break;
            }
            // up restarts at zero so that a reused tip does not inherit the previous rise.
            up = 0;
            delay = ToolsManager.Instance.DelayCall(m_Time, __Recycle);
        }

        private void __Updata()
        {
            // Word, expression and progress tips only follow the target. Any tip whose target is
            // inactive in the hierarchy is recycled at once.
            switch (m_TipType)
            {
                case TipType.word:
                    if (m_target.gameObject.activeInHierarchy)
                    {
                        m_Tra.anchoredPosition = ToolsManager.Instance.GetV2ByWorldPos(m_target.position + offset);
                    }
                    else
                    {
                        __Recycle();
                    }
                    break;
                case TipType.biaoQing:
                    if (m_target.gameObject.activeInHierarchy)
                    {
                        m_Tra.anchoredPosition = ToolsManager.Instance.GetV2ByWorldPos(m_target.position + offset);
                    }
                    else
                    {
                        __Recycle();
                    }
                    break;
                case TipType.sld:
                    if (m_target.gameObject.activeInHierarchy)
                    {
                        m_Tra.anchoredPosition = ToolsManager.Instance.GetV2ByWorldPos(m_target.position + offset);
                    }
                    else
                    {
                        __Recycle();
                    }
                    break;
                case TipType.coin:
                    if (m_target.gameObject.activeInHierarchy)
                    {
                        // The rise grows per call, not per second. After 100 calls a coin tip sits
                        // 3 world units above its start point, and a big-coin tip 5.
                        up += 0.03f;
                        m_Tra.anchoredPosition = ToolsManager.Instance.GetV2ByWorldPos(m_target.position + offset + Vector3.up * up);
                    }
                    else
                    {
                        __Recycle();
                    }
                    break;
                case TipType.bigCoin:
                    if (m_target.gameObject.activeInHierarchy)
                    {
                        up += 0.05f;
                        m_Tra.anchoredPosition = ToolsManager.Instance.GetV2ByWorldPos(m_target.position + offset + Vector3.up * up);
                    }
                    else
                    {
                        __Recycle();
                    }
                    break;
                default:
                    break;
            }
        }

        private void __Recycle()
        {
            // Pooling only happens while the object is active. The delayed call and the
            // inactive-target path cannot both add it, and an early recycle cancels the delay.
            if (m_Obj.activeInHierarchy)
            {
                ToolsManager.Instance.RemoveDelay(delay);
                m_Obj.SetActive(false);
                MainManager.Instance.IntoTipPool(this);
            }
        }
        void __RemoveAtAll()
        {


        }
    }
}
