using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace IXRALIX
{
    /// <summary>
    /// AB包管理: str names a bundle file under ToolsManager.GetReadStreamingABPath(); the asset in
    /// it is the last part of str ("Num/5": bundle ".../Num/5", asset "5"). Async loads go through
    /// MainMono.GetAssetBundle. A missing bundle or asset is logged and nothing is called back.
    /// </summary>
    public class ABHandle
    {
        private MainMono Com;
        // 请求中的包路径, one entry per request, so the same bundle can be asked for twice at once
        private List<string> m_listLoad;

        public void SetCom(MainMono com)
        {
            Com = com;
        }

        public void Init()
        {
            __Init();
        }

        /// <summary>
        /// Loads still in flight are dropped: CheckIsLoad turns false for them.
        /// </summary>
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        /// <summary>
        /// Whether the full bundle path is still wanted; MainMono asks before it calls back.
        /// </summary>
        public bool CheckIsLoad(string str)
        {
            return __CheckIsLoad(str);
        }

        public void ABLoadPanelAsync(string str, Action<GameObject> callback, panelLevel level = panelLevel.Normal)
        {
            __ABLoadPanelAsync(str, callback, level);
        }

        public GameObject ABLoadPanel(string str, panelLevel level = panelLevel.Normal)
        {
            return __ABLoadPanel(str, level);
        }

        public void ABLoadObjAsync(string str, Vector3 pos, Quaternion rota, Transform parent, Action<GameObject> callback)
        {
            __ABLoadObjAsync(str, pos, rota, parent, callback);
        }

        public void ABLoadAnyAsync<T>(string str, Action<T> callback) where T : UnityEngine.Object
        {
            __LoadAsync<T>(str, callback);
        }

        private void __Init()
        {
            m_listLoad = new List<string>();
        }

        private void __RemoveAtAll()
        {
            m_listLoad.Clear();
        }

        private bool __CheckIsLoad(string str)
        {
            return m_listLoad.Contains(str);
        }

        private void __ABLoadPanelAsync(string str, Action<GameObject> callback, panelLevel level)
        {
            __LoadAsync<GameObject>(str, (GameObject prefab) =>
            {
                GameObject go = __CreatePanel(prefab, level);
                if (callback != null)
                {
                    callback(go);
                }
            });
        }

        private void __ABLoadObjAsync(string str, Vector3 pos, Quaternion rota, Transform parent, Action<GameObject> callback)
        {
            __LoadAsync<GameObject>(str, (GameObject prefab) =>
            {
                GameObject go = UnityEngine.Object.Instantiate(prefab, pos, rota, parent);
                if (callback != null)
                {
                    callback(go);
                }
            });
        }

        private void __LoadAsync<T>(string str, Action<T> callback) where T : UnityEngine.Object
        {
            string path = ToolsManager.Instance.GetReadStreamingABPath() + str;
            m_listLoad.Add(path);
            Com.GetAssetBundle(path, (AssetBundle bundle) =>
            {
                m_listLoad.Remove(path);
                T asset = __LoadAsset<T>(bundle, str);
                if (asset != null && callback != null)
                {
                    callback(asset);
                }
            });
        }

        private GameObject __ABLoadPanel(string str, panelLevel level)
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(ToolsManager.Instance.GetReadStreamingABPath() + str);
            GameObject prefab = __LoadAsset<GameObject>(bundle, str);
            if (prefab == null)
            {
                return null;
            }
            return __CreatePanel(prefab, level);
        }

        /// <summary>
        /// The bundle is unloaded right after (its asset kept), so the same bundle can load again.
        /// </summary>
        private T __LoadAsset<T>(AssetBundle bundle, string str) where T : UnityEngine.Object
        {
            if (bundle == null)
            {
                LogMag.Log("ABHandle 加载资源出错: " + str);
                return null;
            }
            T asset = bundle.LoadAsset<T>(Path.GetFileName(str));
            bundle.Unload(false);
            if (asset == null)
            {
                LogMag.Log("ABHandle " + str + " has no " + typeof(T).Name);
            }
            return asset;
        }

        /// <summary>
        /// Placed as UIManager places panels: under the canvas child named after the level, centred.
        /// </summary>
        private GameObject __CreatePanel(GameObject prefab, panelLevel level)
        {
            GameObject go = UnityEngine.Object.Instantiate(prefab, Com.m_tranCanvas.Find(level.ToString()));
            go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            return go;
        }
    }
}
