/*
 * Hides its GameObject 0.8 seconds after each enable, and cancels the pending hide on disable.
 */
using UnityEngine;

public class LianJiCtrl : MonoBehaviour {
    private void OnEnable() {
        Invoke("YinCang", 0.8f);
    }
    void YinCang() {
        gameObject.SetActive(false);
    }
    private void OnDisable() {
        CancelInvoke();
    }
}
