/*
 * Lazily created singleton that builds, caches and removes UI panels. Panels are stored in a
 * static dictionary keyed by their type's full name. The first ShowPanel for a type creates a new
 * T and calls SetCom, Create and OnShow on it; later calls reactivate the cached panel's m_myGo
 * and call OnShow again. HidePanel destroys the panel and drops its entry, so the next ShowPanel
 * builds a fresh one. SetComponent must provide the MainMono before any panel is created, because
 * CreatePanel parents prefabs under Com.m_tranCanvas.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

namespace IXRALIX
{
    public class UIManager
    {
        public MainMono Com;

        #region UI数据
        private GameObject m_panelShadow;    // panel的阴影
        // 面板列表
        private static Dictionary<string, BasePanel> m_dicPanelList = new Dictionary<string, BasePanel>();
        #endregion
        public void Init()
        {

        }

        public void RemoveAtAll()
        {
                    
        }

        //初始化
        public void SetComponent(MainMono com)
        {
            Com = com;
        }

        #region 调出面板

        /// <summary>
        /// level only matters when the panel is first created; a cached panel keeps the layer it
        /// was created with.
        /// </summary>
        public T ShowPanel<T>(panelLevel level = panelLevel.Normal) where T : BasePanel, new()
        {
            __ShowPanelHandle<T>();
            return __ShowPanel<T>(level);
        }

        #endregion

        // 隐藏面板
        public void HidePanel<T>() where T : BasePanel, new()
        {
            __HidePanel<T>();
        }

        // 得到面板
        public T GetPanel<T>() where T : BasePanel, new()
        {
            return __GetPanel<T>(null);
        }

        // 生成面板实体
        public GameObject CreatePanel(string str, panelLevel level = panelLevel.Normal)
        {
            return __CreatePanel(str, level);
        }

        public void ShowPictrueNum(Transform trans, int num)
        {
            __ShowPictrueNum(trans, num);
        }

        public void SetShadowActive(bool active)
        {
            __SetShadowActive(active);
        }

        public void CheckTaskSchedule()
        {
            __CheckTaskSchedule();
        }

        public void CheckOnlineRedHD()
        {
            __CheckOnlineRedHD();
        }

        public void ResetAtAll()
        {
            __ResetAtAll();
        }

        // 管理单例
        #region 单例模式
        static UIManager instance;
        public static UIManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UIManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// The private constructor means Instance is the only way to get a UIManager.
        /// </summary>
        private UIManager()
        {}
        #endregion

        private GameObject __CreatePanel(string str, panelLevel level = panelLevel.Normal)
        {
            // Resources.Load returns null for an unknown path; the method then logs the path and
            // returns null.
            UnityEngine.Object item = Resources.Load(str);
            GameObject go = null;

            if (item != null)
            {
                // Instantiated under the canvas and then moved to the Normal, Tips or Window
                // child. Any other level stays a direct child of the canvas.
                go = UnityEngine.Object.Instantiate(item, Vector3.zero, new Quaternion(), Com.m_tranCanvas) as GameObject;

                switch (level)
                {
                    case panelLevel.Normal:
                        go.transform.SetParent(Com.m_tranCanvas.Find("Normal"));
                        break;
                    case panelLevel.Tips:
                        go.transform.SetParent(Com.m_tranCanvas.Find("Tips"));
                        break;
                    case panelLevel.Window:
                        go.transform.SetParent(Com.m_tranCanvas.Find("Window"));
                        break;
                    default:
                        break;
                }
                // Reset after reparenting so the panel sits at the anchor of its new layer.
                go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            }
            else
            {
                LogMag.Log("UIManager __Createpanel :" + str + " is not find");
            }

            return go;
        }

        private T __ShowPanel<T>(panelLevel level = panelLevel.Normal) where T : BasePanel, new()
        {
            Type type = typeof(T);
            BasePanel panel;
            // type.ToString() gives the namespace-qualified name, for example
            // "IXRALIX.Panel_Game", so each panel class has one cache slot.
            if (m_dicPanelList.ContainsKey(type.ToString()))
            {
                panel = m_dicPanelList[type.ToString()];
                // OnShow below runs on every call, even when the panel's object is already active.
                if (panel != null && panel.m_myGo != null && !panel.m_myGo.activeSelf)
                {
                    panel.m_myGo.SetActive(true);
                }
                panel.OnShow();
                return panel as T;
            }
            else
            {
                T t = new T();

                t.SetCom(Com);
                t.Create(level);
                t.OnShow();
                // The panel is cached only after Create and OnShow return, so if either throws,
                // nothing is stored.
                m_dicPanelList.Add(type.ToString(), t);
                return t;
            }
        }

        private void __HidePanel<T>() where T : BasePanel, new()
        {
            string key = typeof(T).ToString();
            if (m_dicPanelList.ContainsKey(key))
            {
                // The panel's own destroy runs before its RemoveAtAll, then the entry is removed.
                // Hiding a type that is not cached does nothing.
                m_dicPanelList[key].DestroyMyself();
                m_dicPanelList[key].RemoveAtAll();
                m_dicPanelList[key] = null;
                m_dicPanelList.Remove(key);
            }
        }

        public T __GetPanel<T>(T t = null) where T : BasePanel, new()
        {
            Type type = typeof(T);
            if (m_dicPanelList.ContainsKey(type.ToString()))
            {
                // Returns the cached panel cast to T, or null when that type has not been shown.
                return (T)m_dicPanelList[type.ToString()];
            }
            else
            {
                return null;
            }
        }

        private void __ShowPanelHandle<T>() where T : BasePanel, new()
        {

        }

        private void __SetShadowActive(bool active)
        {

        }


        private void __ResetAtAll()
        {

        }


        private void __CheckTaskSchedule()
        {
        }

        private void __CheckOnlineRedHD()
        {
        }

        /// <summary>
        /// Shows num right-aligned across the RawImage children of trans, one digit per slot. With
        /// 4 slots and num 57, offset is 2: slots 2 and 3 get "Num/5" and "Num/7", and slots 0 and
        /// 1 are hidden.
        /// </summary>
        private void __ShowPictrueNum(Transform trans, int num)
        {
            List<RawImage> rawList = new List<RawImage>();
            string str = num.ToString();
            foreach (Transform item in trans)
            {
                RawImage raw = item.GetComponent<RawImage>();
                rawList.Add(raw);
            }

            int offset = rawList.Count - str.Length;
            if (offset >= 0)
            {
                for (int i = 0; i < str.Length; i++)
                {
                    // A per-iteration copy of i, because the lambda runs later and would otherwise
                    // see the shared loop variable.
                    int index = i;
                    if (rawList.Count > (i + offset) && rawList[i + offset] != null)
                    {
                        rawList[i + offset].gameObject.SetActive(true);
                        // The texture is assigned only when the async load completes, so the slot
                        // can show its old texture until then.
                        ToolsManager.Instance.ABLoadAnyAsync<Texture>("Num/" + str[i], (Texture img) =>
                        {
                            rawList[index + offset].texture = img;
                        });
                    }
                }
                // Every slot before the first digit is hidden.
                for (int i = 0; i < offset; i++)
                {
                    rawList[i].gameObject.SetActive(false);
                }
            }
            else
            {
                // When num has more digits than there are slots, nothing is shown or hidden; only
                // this message is logged.
                LogMag.Log("位数不够");
            }
        }
    }
}
