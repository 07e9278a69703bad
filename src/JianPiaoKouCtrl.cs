/*
 * Runs one queue of people through a timed pass at this building, using PassTime from config keyed
 * by "(id + 1)_level". People wait in WaitPeopleList, and ToForward places them on waitPoints.
 * When the head of the queue enters the trigger while the building is noWork, JianPiaoStart
 * switches the building to work and schedules JianPiaoEnd after PassTime. JianPiaoEnd awards coins
 * and starts IntoNext, which polls until MainManager.FindAnJianKou accepts CurrentPeopleCtrl.
 * IntoNext then frees the building and removes that person from the queue. InitModeData and UpMode
 * read the same config and show child 0 of ModelTra at level 0, otherwise child 1.
 */
using DG.Tweening;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using IXRALIX;
using UnityEngine;

public class JianPiaoKouCtrl : NotMoveBuildingBase
{
    /// <summary>
    /// 检票需要时间
    /// </summary>
    public float PassTime;
    /// <summary>
    /// 检票口等级UI
    /// </summary>
    public UnityEngine.UI.Text txtLv;
    private string GetStringId(int id)
    {
        // The level comes from row 0 of AllBuildingLvList, indexed by id; for example, id 2 at
        // level 3 gives the key "3_3".
        int _lv = gameData.AllBuildingLvList[0][id];
        return (id + 1) + "_" + _lv;
    }
    public override void InitModeData()
    {
        // PassTime is re-read from config on every init, so it always matches the level currently
        // stored for this id.
        PassTime = BinDataReader.GetJianPiaoConfigData(GetStringId(id)).PassTime;
        base.InitModeData();
        //子节点中：第一个是未启用模型，第二个是已启用模型
        for (int i = 0; i < ModelTra.childCount; i++)
        {
            // Every model child is hidden first, so exactly one of the two is visible after the
            // level check.
            ModelTra.GetChild(i).gameObject.SetActive(false);
        }
        //据根据等级显示
        if (Lv == 0)
        {
            ModelTra.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            ModelTra.GetChild(1).gameObject.SetActive(true);
        }
        //显示检票等级UI
        txtLv.text = "Lv." + Lv;
    }
    public override void ToForward()
    {
        // The first 12 queued people get the wait point at their own index. The rest get a random
        // point: Random.Range with ints excludes the upper bound, so with 15 waiting the pick is
        // child 2 to 11.
        for (int i = 0; i < WaitPeopleList.Count; i++)
        {
            //判断是否排号
            if (i >= 12)
            {
                Transform _random = waitPoints.GetChild(Random.Range(2, WaitPeopleList.Count - 3));
                WaitPeopleList[i].SetRandomEndPos(_random);
            }
            else
            {
                WaitPeopleList[i].SetEndPos(waitPoints.GetChild(i));
            }
        }
    }
    public override void UpMode()
    {
        PassTime = BinDataReader.GetJianPiaoConfigData(GetStringId(id)).PassTime;
        base.UpMode();
        //子节点中：第一个是未启用模型，第二个是已启用模型
        for (int i = 0; i < ModelTra.childCount; i++)
        {
            ModelTra.GetChild(i).gameObject.SetActive(false);
        }
        //据根据等级显示
        if (Lv == 0)
        {
            ModelTra.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            // The enabled model starts at zero scale and grows to full over 0.4 s with OutBack
            // easing, so an upgrade looks like it pops in.
            ModelTra.GetChild(1).localScale = Vector3.zero;
            ModelTra.GetChild(1).gameObject.SetActive(true);
            ModelTra.GetChild(1).DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
        }
        //显示检票等级UI
        txtLv.text = "Lv." + Lv;
        ToolsManager.Instance.ShowEffectPool("CreateTX", transform.position, Vector3.zero, 3, null, null);
    }
    private void JianPiaoStart(SinglePeopleCtrl peopleCtrl)
    {
        // CurrentPeopleCtrl is stored here because JianPiaoEnd and IntoNext act on this person
        // later.
        CurrentPeopleCtrl = peopleCtrl;
        //开始检票
        ChangeState(BuildingState.work);
        //延时进入下一节点
        Invoke("JianPiaoEnd", PassTime);
        //显示倒计时
        MainManager.Instance.CreateTip(transform, Vector3.up * 1, TipType.sld, 0, PassTime);
    }
    private void JianPiaoEnd()
    {
        //检票完成
        StartCoroutine("IntoNext");
        //给予玩家金币
        long price = (long)(BinDataReader.GetJianPiaoConfigData(GetStationStringId(id)).PassPrice * (1 + BinDataReader.GetWorkerJianPiaoConfigData(GetWorkerStringId(id)).AddCoin));
        MainManager.Instance.CreateTip(transform, Vector3.up * 1, TipType.coin, price, 1.5f);
        ToolsManager.Instance.ShowEffectPool("CoinTX", transform.position + Vector3.up * 1.8f, Vector3.zero, 3, null, null);
    }
    private string GetStationStringId(int id)
    {
        int _lv = gameData.AllBuildingLvList[0][id];
        return (id + 1) + "_" + _lv;
    }
    private string GetWorkerStringId(int id)
    {
        int _lv = gameData.JianPiaoPeopleLvList[id];
        return (id + 1) + "_" + _lv;
    }
    private void OnTriggerEnter(Collider other)
    {
        // The noWork check lets only one person be processed at a time. The state stays work until
        // IntoNext sets it back.
        if (other.tag == "people" && buildingState == BuildingState.noWork)
        {
            //判断是否是序列中的第0个
            bool _isFirst = false;
            SinglePeopleCtrl _peopleCtrl = MainManager.Instance.GetSinglePeopleCtrl(other.gameObject);
            // Only the head of the queue starts a pass; anyone else touching the trigger is
            // ignored.
            if (WaitPeopleList.Count > 0 && WaitPeopleList[0] == _peopleCtrl)
            {
                _isFirst = true;
            }
            if (_isFirst)
            {
                JianPiaoStart(_peopleCtrl);
            }
        }
    }
    //进入下一个节点
    IEnumerator IntoNext()
    {
        // The loop retries every 0.5 s while the next node refuses this person.
        while (true)
        {
            //进入下个节点
            if (MainManager.Instance.FindAnJianKou(CurrentPeopleCtrl))
            {
                CurrentPeopleCtrl.ChangeState(PeopleState.two);
                //原节点数据更新
                ChangeState(BuildingState.noWork);
                //从队列删除
                WaitPeopleList.Remove(CurrentPeopleCtrl);
                // This stops the coroutine by name, so the loop does not resume after its next
                // yield.
                StopCoroutine("IntoNext");
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    public override void OnMouseUpAsButton()
    {
        // Clicks do nothing while isNewPlayer is set or while IsEnterUICheck reports true.
        if (gameData.isNewPlayer)
        {
            return;
        }
        if (MainManager.Instance.IsEnterUICheck()) return;
        MainManager.Instance.ShowJianPiaoPanel();
    }
}
