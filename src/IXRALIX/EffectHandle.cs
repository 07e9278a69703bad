using System;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace IXRALIX
{
    /// <summary>
    /// 效果管理: effects are the Resources prefabs "Effect/&lt;name&gt;", tips "Tips/&lt;name&gt;". Pooled
    /// effects come from "ObjPool" (their RecycleCtrl returns them), tips from "UIPool" (their
    /// UITipCol returns them).
    /// </summary>
    public class EffectHandle
    {
        private MainMono Com;
        // 已显示的效果, with the pool it came from (null when instantiated)
        private Dictionary<GameObject, SpawnPool> m_dicEffect;
        // 定时隐藏 of the effects given a lifeSeconds
        private Dictionary<GameObject, strDelay> m_dicLife;

        public void SetCom(MainMono com)
        {
            Com = com;
        }

        public void Init()
        {
            __Init();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        /// <summary>
        /// The tip always comes from "UIPool", whatever pool says, since its UITipCol returns it
        /// there; UITipCol also places it, so pos is not applied. parent defaults to the canvas "Tips".
        /// </summary>
        public GameObject ShowTipsEffect(string str, Vector3 pos, string info, bool pool = false, Transform parent = null, Action<GameObject> callback = null)
        {
            return __ShowTipsEffect(str, info, parent, callback);
        }

        /// <summary>
        /// lifeSeconds 0 keeps the effect until it returns itself or HideEffect / RemoveAtAll runs.
        /// </summary>
        public GameObject ShowEffect(string str, Vector3 pos, Vector3 rota, float lifeSeconds = 0, bool pool = false, Transform parent = null, Action<GameObject> callback = null)
        {
            return __ShowEffect(str, pos, rota, lifeSeconds, pool, parent, callback);
        }

        public GameObject ShowEffectPool(string str, Vector3 pos, Vector3 rota, float lifeSeconds = 0, Transform parent = null, Action<GameObject> callback = null)
        {
            return __ShowEffect(str, pos, rota, lifeSeconds, true, parent, callback);
        }

        /// <summary>
        /// An effect whose Text (on it or a child) shows parameter.
        /// </summary>
        public void ShowTextEffect(string str, Vector3 pos, Vector3 rota, float lifeSeconds = 0, Transform parent = null, string parameter = "", Action<GameObject> callback = null)
        {
            __ShowTextEffect(str, pos, rota, lifeSeconds, parent, parameter, callback);
        }

        /// <summary>
        /// A pooled effect goes back to its pool (if still out), any other object is destroyed.
        /// </summary>
        public void HideEffect(GameObject obj)
        {
            __HideEffect(obj);
        }

        private void __Init()
        {
            m_dicEffect = new Dictionary<GameObject, SpawnPool>();
            m_dicLife = new Dictionary<GameObject, strDelay>();
            __GetPool("ObjPool");
            __GetPool("UIPool");
        }

        private SpawnPool __GetPool(string name)
        {
            if (!PoolManager.Pools.ContainsKey(name))
            {
                return PoolManager.Pools.Create(name);
            }
            return PoolManager.Pools[name];
        }

        private GameObject __LoadPrefab(string path)
        {
            // Resources hands back the same prefab each time, so a pool sees it again.
            GameObject prefab = Resources.Load(path) as GameObject;
            if (prefab == null)
            {
                LogMag.Log("EffectHandle __LoadPrefab Resources load " + path + " is null");
            }
            return prefab;
        }

        private GameObject __ShowEffect(string str, Vector3 pos, Vector3 rota, float lifeSeconds, bool pool, Transform parent, Action<GameObject> callback)
        {
            GameObject prefab = __LoadPrefab("Effect/" + str);
            if (prefab == null)
            {
                return null;
            }
            if (parent == null && Com != null)
            {
                parent = Com.m_tranEffectGroup;
            }

            GameObject obj;
            if (pool)
            {
                SpawnPool spawnPool = __GetPool("ObjPool");
                obj = spawnPool.Spawn(prefab.transform, pos, Quaternion.Euler(rota), parent).gameObject;
                m_dicEffect[obj] = spawnPool;
            }
            else
            {
                obj = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.Euler(rota), parent);
                m_dicEffect[obj] = null;
            }

            // A pooled object is reused, so a timer left from its last showing is dropped first.
            __RemoveLife(obj);
            if (lifeSeconds > 0)
            {
                m_dicLife[obj] = ToolsManager.Instance.DelayCall(lifeSeconds, () => __HideEffect(obj));
            }

            if (callback != null)
            {
                callback(obj);
            }
            return obj;
        }

        private void __ShowTextEffect(string str, Vector3 pos, Vector3 rota, float lifeSeconds, Transform parent, string parameter, Action<GameObject> callback)
        {
            GameObject obj = __ShowEffect(str, pos, rota, lifeSeconds, false, parent, null);
            if (obj == null)
            {
                return;
            }
            Text txt = obj.GetComponentInChildren<Text>();
            if (txt != null)
            {
                txt.text = parameter;
            }
            if (callback != null)
            {
                callback(obj);
            }
        }

        private GameObject __ShowTipsEffect(string str, string info, Transform parent, Action<GameObject> callback)
        {
            GameObject prefab = __LoadPrefab("Tips/" + str);
            if (prefab == null)
            {
                return null;
            }
            if (parent == null)
            {
                parent = Com.m_tranCanvas.Find("Tips");
            }

            SpawnPool spawnPool = __GetPool("UIPool");
            Transform tran = spawnPool.Spawn(prefab.transform, parent);
            GameObject obj = tran.gameObject;
            m_dicEffect[obj] = spawnPool;
            // UITipCol finds its Text when enabled, which the spawn has just done.
            obj.GetComponent<UITipCol>().TxtString(info);

            if (callback != null)
            {
                callback(obj);
            }
            return obj;
        }

        private void __RemoveLife(GameObject obj)
        {
            strDelay data;
            if (m_dicLife.TryGetValue(obj, out data))
            {
                ToolsManager.Instance.RemoveDelay(data);
                m_dicLife.Remove(obj);
            }
        }

        private void __HideEffect(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }
            __RemoveLife(obj);

            SpawnPool spawnPool;
            if (m_dicEffect.TryGetValue(obj, out spawnPool) && spawnPool != null)
            {
                // Stays listed: the pool hands the same object out again.
                if (spawnPool.IsSpawned(obj.transform))
                {
                    spawnPool.Despawn(obj.transform);
                }
            }
            else
            {
                m_dicEffect.Remove(obj);
                UnityEngine.Object.Destroy(obj);
            }
        }

        private void __RemoveAtAll()
        {
            List<GameObject> list = new List<GameObject>(m_dicEffect.Keys);
            for (int i = 0; i < list.Count; i++)
            {
                __HideEffect(list[i]);
            }
            m_dicEffect.Clear();
            m_dicLife.Clear();
        }
    }
}
