/*
 * Despawns its transform into the "ObjPool" pool DelayTime seconds after each enable, and keeps at
 * most one despawn pending.
 */
using PathologicalGames;
using UnityEngine;

public class RecycleCtrl : MonoBehaviour {
    public float DelayTime = 2f;

    private void OnEnable() {
        CancelInvoke();
        Invoke("Recycle", DelayTime);
    }
    private void Recycle() {
        PoolManager.Pools["ObjPool"].Despawn(transform);
    }
    void OnDisable() {
        CancelInvoke();
    }
}
