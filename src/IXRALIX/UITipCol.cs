/*
 * On every enable, typically a pool spawn, places the tip 400 units below centre, eases it up 300
 * over one second, then despawns it to UIPool; text comes from the tip list or directly.
 */
using DG.Tweening;
using PathologicalGames;
using IXRALIX;
using UnityEngine;
using UnityEngine.UI;

namespace IXRALIX
{
    public class UITipCol : MonoBehaviour
    {
        Text txt;
        private void OnEnable()
        {
            txt = transform.GetChild(1).GetComponent<Text>();
            transform.localPosition = Vector3.zero + Vector3.down * 400;
            // SetUpdate(true) runs on unscaled time, so the tip still rises while Time.timeScale
            // is 0.
            Tweener tweener = transform.DOLocalMoveY(transform.localPosition.y + 300, 1).SetEase(Ease.OutCirc).SetUpdate(true);
            tweener.OnComplete(() =>
                 {
                     PoolManager.Pools["UIPool"].Despawn(transform);
                 });
        }
        public void TxtId(int index)
        {
            txt.text = Const.tipList[index];
        }
        public void TxtString(string info)
        {
            txt.text = info;
        }
    }
}
