/*
 * Keeps a reuse pool of SinglePeopleCtrl instances and a map from each active person's GameObject
 * to its controller, and updates every active controller once per frame through a callback
 * registered with MainManager. CreatePeople takes a pooled controller if one is free, or makes a
 * new one, and has it build or reactivate its object. That controller then registers itself in the
 * map through MainManager.IntoUsePeopleDic. RemoveUsePeopleDic moves a controller from the map
 * back to the pool and hides it. Init must run before any other call, because it allocates both
 * collections and registers the update.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IXRALIX
{
    //所有人类的控制管理
    public class AllPeopleHandle
    {
        private MainMono Com;
        /// <summary>
        /// Controllers whose people have left; CreatePeople takes them from index 0, and
        /// RemoveUsePeopleDic appends them.
        /// </summary>
        private List<SinglePeopleCtrl> noUsePeopleCtrlPool;
        /// <summary>
        /// Keyed by the person's GameObject so code that only has a collider can find the
        /// controller; Add throws if the same object is added twice without a removal in between.
        /// </summary>
        private Dictionary<GameObject,SinglePeopleCtrl> usePeopleDic;

        //创建时传入 Mainmono对象
        public void SetCom(MainMono com)
        {
            this.Com = com;
        }
        public void Init()
        {
            __Init();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public void IntoUsePeopleDic(GameObject obj, SinglePeopleCtrl singlePeopleCtrl)
        {
            __IntoUsePeopleDic(obj, singlePeopleCtrl);
        }

        public void RemoveUsePeopleDic(SinglePeopleCtrl peopleCtrl)
        {
            __RemoveUsePeopleDic(peopleCtrl);
        }
        public SinglePeopleCtrl GetSinglePeopleCtrl(GameObject obj)
        {
            return __GetSinglePeopleCtrl( obj);
        }

        public void CreatePeople(Vector3 pos,Transform parent)
        {
            __CreatePeople(pos, parent);
        }

        private void __Init()
        {
            this.noUsePeopleCtrlPool = new List<SinglePeopleCtrl>();
            usePeopleDic = new Dictionary<GameObject, SinglePeopleCtrl>();
            __AddEvent();
        }


        private void __AddEvent()
        {
            MainManager.Instance.RegisterUpdate(__Updata);
        }

        /// <summary>
        /// 创建人
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="parent"></param>
        private void __CreatePeople(Vector3 pos, Transform parent)
        {
            SinglePeopleCtrl peopleCtrl;
            if (noUsePeopleCtrlPool.Count>0)
            {
                peopleCtrl = noUsePeopleCtrlPool[0];
                noUsePeopleCtrlPool.Remove(peopleCtrl);
            }
            else
            {
                peopleCtrl = new SinglePeopleCtrl();
            }
            // The controller, not this class, puts itself into usePeopleDic, so a person is in the
            // map only after CreatePeopleObj has run.
            peopleCtrl.CreatePeopleObj(pos, parent);
        }

        /// <summary>
        /// 根据对象得到人类脚本
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private SinglePeopleCtrl __GetSinglePeopleCtrl(GameObject obj)
        {
            SinglePeopleCtrl result = null;
            usePeopleDic.TryGetValue(obj, out result);
            // A missing key and a stored null both end here and return null after the log; a null
            // obj throws from TryGetValue instead.
            if (result == null)
            {
                Debug.LogError("此对象不在人类使用对象池");
            }
            return result;
        }

        /// <summary>
        /// 人离开铁路调用 放入对象池
        /// </summary>
        /// <param name="peopleCtrl"></param>
        private void __RemoveUsePeopleDic(SinglePeopleCtrl peopleCtrl)
        {
            // m_Obj is read as the key before RemoveAtAll hides the object; hiding keeps m_Obj, so
            // a later CreatePeopleObj reuses the same GameObject.
            noUsePeopleCtrlPool.Add(peopleCtrl);
            usePeopleDic.Remove(peopleCtrl.m_Obj);
            peopleCtrl.RemoveAtAll();
        }

        private void __IntoUsePeopleDic(GameObject obj, SinglePeopleCtrl singlePeopleCtrl)
        {
            usePeopleDic.Add(obj, singlePeopleCtrl);
        }

        private void __Updata()
        {
            // The values are copied to an array first, so the loop is not broken if the map
            // changes during the pass; changing a Dictionary while enumerating its Values throws.
            var values = Enumerable.ToArray(usePeopleDic.Values);

            for (int i = 0; i < values.Length; i++)
            {
                values[i].Updata();
            }
        }

        private void __RemoveAtAll()
        {
            // Only the update callback is removed; pooled and active controllers are left as they
            // are.
            MainManager.Instance.UnregisterUpdate(__Updata);
        }
    }
}
