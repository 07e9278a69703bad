/*
 * Controls one walking person: it owns a pooled GameObject with a NavMeshAgent and an Animator,
 * sends it to wait points, and each frame sets the isMove animation by whether the agent has
 * arrived. CreatePeopleObj loads a random model the first time and reuses the same object
 * afterwards. It then registers the person with MainManager and runs __Init, which sets state one,
 * calls MainManager.FindJianPiaoKou and starts a repeating emote timer. RemoveAtAll cancels that
 * timer and hides the object so the pool can hand it out again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

namespace IXRALIX
{
    //人物个体脚本
    public class SinglePeopleCtrl
    {
        /// <summary>
        /// 是否在奔跑移动中
        /// </summary>
        private bool isRun = false;
        /// <summary>
        /// Set only by __Updata: true while the agent has a path pending or is farther than its
        /// stopping distance.
        /// </summary>
        public bool IsRun
        {
            get {
                return isRun;
            }

            private set {
                isRun = value;
            }
        }

        private MainMono Com;
        public Transform m_Trans;
        public GameObject m_Obj;
        private NavMeshAgent meshAgent;
        private PeopleState peopleState;

        private Transform target;

        /// <summary>
        /// Handle of the pending emote call, replaced at every reschedule so RemoveAtAll cancels
        /// the latest one.
        /// </summary>
        private strDelay delay;

        private Animator animator;

        /// <summary>
        /// True after SetRandomEndPos and false after SetEndPos.
        /// </summary>
        public bool isRandom = false;

        //创建时传入 Mainmono对象
        public void SetCom(MainMono com)
        {
            this.Com = com;
        }
        public void Init()
        {
            __Init();
        }
        public void Updata()
        {
            __Updata();
        }
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        public void CreatePeopleObj(Vector3 pos, Transform parent)
        {
            __CreatePeopleObj(pos, parent);
        }

        public void DisablePeopleObj()
        {
            __disablePeopleObj();
        }
        public void GetOff(Vector3 pos)
        {
            __GetOff(pos);
        }

        public void ChangeSpeed(float sp)
        {
            this.meshAgent.speed = sp;
        }

        #region 人在私有方法
        //初始化
        private void __Init()
        {
            this.peopleState = PeopleState.one;
            MainManager.Instance.FindJianPiaoKou(this);

            // The first emote comes after 2 to 5 seconds; each later one reschedules 7 to 12
            // seconds ahead.
            delay = ToolsManager.Instance.DelayCall(UnityEngine.Random.Range(2.0f, 5.0f), __CreateWordOrBiaoQing);
        }

        private void __AddEvent()
        {

        }

        private void __CreateWordOrBiaoQing()
        {
            // A hidden person, such as one who has boarded the car, gets no tip, but the timer
            // keeps rescheduling.
            if (m_Obj.activeInHierarchy)
            {
                MainManager.Instance.CreateTip(this.m_Trans, Vector3.up * 1.8f, TipType.biaoQing, 0, 1.5f);
            }
            this.delay = ToolsManager.Instance.DelayCall(UnityEngine.Random.Range(7.0f, 12.0f), __CreateWordOrBiaoQing);
        }

        //创建人物对象
        private void __CreatePeopleObj(Vector3 pos, Transform parent)
        {
            if (m_Obj == null)
            {
                // Integer Random.Range excludes its maximum, so one of people_1 to people_4 is
                // loaded.
                m_Obj = ToolsManager.Instance.ResourcesLoad("People/people_" + UnityEngine.Random.Range(1, 5), pos, Quaternion.identity, parent);
                this.m_Trans = m_Obj.transform;
                this.meshAgent = m_Obj.GetComponent<NavMeshAgent>();
                this.animator = m_Obj.GetComponent<Animator>();
            }
            else
            {
                // A reused object keeps its agent and animator; only position, parent and active
                // state are reset.
                this.m_Trans.position = pos;
                this.m_Trans.SetParent(parent);
                this.m_Obj.SetActive(true);
            }
           
            // Registering here makes the person part of AllPeopleHandle's update loop and
            // available to GetSinglePeopleCtrl lookups.
            MainManager.Instance.IntoUsePeopleDic(m_Obj, this);
            __Init();
        }

        /// <summary>
        /// 设置固定终点
        /// </summary>
        /// <param name="endPos"></param>
        public void SetEndPos(Transform endPos)
        {
            isRandom = false;
            this.m_Obj.SetActive(true);
            this.target = endPos;
            // The destination is reset on every call, and queued people get a call each frame from
            // ToForward.
            this.meshAgent.SetDestination(this.target.position + Vector3.up * 0.1f);
        }
        /// <summary>
        ///  设置随机终点
        /// </summary>
        /// <param name="endPos"></param>
        public void SetRandomEndPos(Transform endPos) {

            isRandom = true;
            this.m_Obj.SetActive(true);
            // A new target is taken only once the person has stopped; calls while walking, such as
            // the per-frame ones from AnJianKouCtrl.ToForward, are ignored. The point is shifted
            // one unit along its right axis.
            if (!IsRun)
            {
                this.target = endPos;
                this.meshAgent.SetDestination(this.target.position + endPos.right*1.0f + Vector3.up * 0.1f);
            }
        }

        //隐藏人物对象
        private void __disablePeopleObj()
        {
            m_Obj.SetActive(false);
        }

        //改变人物当前的状态
        public void ChangeState(PeopleState pState)
        {
            this.peopleState = pState;
        }

        //从铁路旁边下来
        private void __GetOff(Vector3 pos) {
            // Moves the person to the car's drop point and shows them again after riding hidden.
            m_Trans.position = pos;
            m_Obj.SetActive(true);
        }

        /// <summary>
        /// 计算移动
        /// </summary>
        private void __Updata()
        {
            if (this.m_Obj.activeInHierarchy)
            {
                //路径已生成 并且离目标点足够近
                if (!meshAgent.pathPending && meshAgent.remainingDistance < meshAgent.stoppingDistance)
                {
                    this.animator.SetBool("isMove", false);
                    // target is null before the first SetEndPos, and rotation is then left as it
                    // is.
                    if (this.target != null)
                    {
                        // Blending 30 percent per frame turns the person toward the wait point's
                        // facing over a few frames.
                        this.m_Trans.rotation = Quaternion.Lerp(this.m_Trans.rotation,this.target.rotation,0.3f);
                    }
                    //到达目标点 改变奔跑状态
                    IsRun = false;
                }
                else
                {
                    IsRun = true;
                    this.animator.SetBool("isMove", true);
                }
            }
        }

        private void __RemoveAtAll()
        {
            // Cancelling stops the emote chain, which would otherwise keep rescheduling on a
            // hidden pooled person until __Init starts a new one.
            if (delay != null)
            {
                ToolsManager.Instance.RemoveDelay(this.delay);
            }
            __disablePeopleObj();
        }
        #endregion

    }
}
