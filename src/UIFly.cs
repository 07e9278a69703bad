/*
 * Plays a pooled fly effect. The object drops from 2 units above pos1 to pos1, then each child
 * flies to pos2 in turn. The object returns to "UIPool" DelayTime seconds after it is enabled.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

using System.Collections.Generic;
using DG.Tweening;

public class UIFly : MonoBehaviour
{
    public float DelayTime = 2;
    private List<Vector3> startPosList = new List<Vector3>();
    private Vector3 posEnd;

    private void Awake()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Positions are stored by child index, so Fly can reset each child to its starting
            // layout on reuse.
            startPosList.Add(transform.GetChild(i).localPosition);
        }
    }
    void OnEnable()
    {
        // Clearing pending invokes first keeps a reused instance from despawning on an earlier
        // timer.
        CancelInvoke();
        Invoke("Recycle", DelayTime);
    }
    public void Fly(Vector3 pos1, Vector3 pos2)
    {
        transform.position = pos1 + Vector3.up * 2;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).localScale = Vector3.one;
            transform.GetChild(i).localPosition = startPosList[i];
        }
        posEnd = pos2;
        transform.DOMove(pos1, 0.3f, false).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            StartCoroutine("__Fly");
        });
    }

    IEnumerator __Fly()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            child.DOMove(posEnd, 0.5f, false).OnComplete(() =>
            {
                child.localScale = Vector3.zero;
            });
            // The children start 0.15 s apart. With 5 children, the last one arrives 0.3 + 0.6 +
            // 0.5 = 1.4 s after Fly, within the default 2 s DelayTime.
            yield return new WaitForSeconds(0.15f);
        }
    }
    void Recycle()
    {
        PoolManager.Pools["UIPool"].Despawn(transform);
    }
    void OnDisable()
    {
        StopAllCoroutines();
        CancelInvoke();
    }
}
