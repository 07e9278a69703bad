/*
 * Base for placed buildings: it reads this building's level from
 * GameData.AllBuildingLvList[index][id] and maps it to a state, locking at level 0 and noWork
 * above it. Init sets gameData, which InitModeData and UpMode both read, so Init must run first.
 * Subclasses extend InitModeData and UpMode to swap models.
 */
using UnityEngine;
using UnityEngine.Events;

//建筑父类
namespace IXRALIX
{
    public abstract class BuildingBase : MonoBehaviour
    {
        /// <summary>
        /// First index into AllBuildingLvList, choosing the group; id then chooses the entry within
        /// that group.
        /// </summary>
        public int index;

        public int id;

        public int Lv;


        //建筑的状态
        public BuildingState buildingState;
        [HideInInspector]
        public GameData gameData;

        /// <summary>
        /// 初始化
        /// </summary>
        public virtual void Init()
        {
            this.gameData = MainManager.Instance.GetGameData();
            // Lv is read here and again in InitModeData, so overrides that skip base.InitModeData
            // still have it.
            this.Lv = gameData.AllBuildingLvList[index][id];
            InitModeData();
        }

        /// <summary>
        /// 用静态数据 改变模型
        /// </summary>
        public virtual void InitModeData()
        {
            this.Lv = gameData.AllBuildingLvList[index][id];
            if (Lv > 0)
            {
                this.buildingState = BuildingState.noWork;
            }
            else
            {
                this.buildingState = BuildingState.locking;
            }
        }

        /// <summary>
        /// 升级  改变模型
        /// </summary>
        public virtual void UpMode()
        {
            this.Lv = gameData.AllBuildingLvList[this.index][this.id];
            if (Lv > 0)
            {
                // An upgrade during work keeps the work state, so leveling up does not free a
                // building that is busy with a person.
                if (this.buildingState != BuildingState.work)
                {
                    this.buildingState = BuildingState.noWork;
                }
            }
            else
            {
                this.buildingState = BuildingState.locking;
            }
        }

        /// <summary>
        /// 改变自身状态
        /// </summary>
        /// <param name="State"></param>
        public void ChangeState(BuildingState State)
        {
            this.buildingState = State;
        }

        /// <summary>
        /// 鼠标点击建筑物的实现方法
        /// </summary>
        public virtual void OnMouseUpAsButton()
        {
        }
    }
}
