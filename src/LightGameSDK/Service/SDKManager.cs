/*
 * Wraps the LGSDKCore startup and the real-name checks in a component that outlives scene loads
 * and rebroadcasts SDK callbacks as UnityEvents. Init must be called first. It starts the SDK,
 * creates the real-name object, and binds the SDK's static real-name callbacks to this instance's
 * events. CheckDeviceRealName depends on that object, and listeners attached to the public events
 * receive every result.
 */
using System;
using ByteDance.Union;
using UnityEngine;
using UnityEngine.Events;

namespace LightGameSDK.Service
{
    /// <summary>
    ///     SDK管理器
    /// </summary>
    [DisallowMultipleComponent]
    public class SDKManager : MonoBehaviour
    {
        /// <summary>
        /// These concrete subclasses let Unity serialize the generic events and show them in the
        /// Inspector.
        /// </summary>
        [Serializable]
        public class IntStringUnityEvent : UnityEvent<int, string>
        {
        }

        [Serializable]
        public class BoolUnityEvent : UnityEvent<bool>
        {
        }

        [Serializable]
        public class BoolRealNameRewardUnityEvent : UnityEvent<bool, LGRealNameRewardInfo>
        {
        }

        [Serializable]
        public class BoolBoolUnityEvent : UnityEvent<bool, bool>
        {
        }

        #region private

        private LGAbsRealName _realName;

        #endregion

        #region public

        /// <summary>
        /// Raised from the SDK's anti-addiction callback.
        /// </summary>
        public UnityEvent onAntiAddictionCallback = new UnityEvent();
        public BoolRealNameRewardUnityEvent onRealNameSuccess = new BoolRealNameRewardUnityEvent();
        public IntStringUnityEvent onRealNameFail = new IntStringUnityEvent();
        public BoolBoolUnityEvent onCheckDeviceRealNameSuccess = new BoolBoolUnityEvent();
        public IntStringUnityEvent onCheckDeviceRealNameFail = new IntStringUnityEvent();

        /// <summary>
        ///     SDK初始化,不要在gameobject的awake内调用
        /// </summary>
        public void Init()
        {
            // Keeps this object alive across scene loads, so the events keep their listeners.
            DontDestroyOnLoad(this);

            //SDK初始化
            LGSDKCore.Init(
                lgInitSuccessInfo =>
                {
                    Debug.Log("deviceID = " + lgInitSuccessInfo.DeviceID + "--installID =  " +
                              lgInitSuccessInfo.InstallID + "--ssID = " + lgInitSuccessInfo.SsID +
                              "--userUniqueID=" +
                              lgInitSuccessInfo.UserUniqueID);
                }, (errorCode, errorMessage) =>
                {
                    Debug.Log($"Init Fail errCode = {errorCode}, errMessage = {errorMessage}");
                    // Only error code -1 opens the quit window; other failures are only logged.
                    if (errorCode == -1)
                    {
                        IXRALIX.UIManager.Instance.ShowPanel<IXRALIX.Panel_Quit>(IXRALIX.panelLevel.Window).ChoosePanel(true);
                    }
                });
            //***************************实名注册*********************************

            //实名类
            _realName = new LGAndroidRealName();

            //防沉迷回调
            LGAbsRealName.AntiAddictionCallback = () => { onAntiAddictionCallback?.Invoke(); };

            //实名注册成功
            LGAbsRealName.GlobalRealNameSuccessCallback = (isAdult, rewardInfo) =>
            {
                // These callbacks are static fields on LGAbsRealName, so the most recent Init
                // decides which SDKManager's events receive them.
                onRealNameSuccess?.Invoke(isAdult, rewardInfo);
            };

            //实名注册失败
            LGAbsRealName.GlobalRealNameFailCallback = (errorCode, errorMessage) => { onRealNameFail?.Invoke(errorCode, errorMessage); };

            //***************************实名注册*********************************
        }

        /// <summary>
        ///     检查设备是否有实名记录
        /// </summary>
        public void CheckDeviceRealName()
        {
            // Needs Init to have run first, since _realName is created there; results go to the
            // two device events.
            _realName.CheckDeviceRealName((b, b1) => { onCheckDeviceRealNameSuccess?.Invoke(b, b1); },
                (errorCode, errorMessage) => { onCheckDeviceRealNameFail?.Invoke(errorCode, errorMessage); });
        }

        /// <summary>
        ///     退出游戏方法
        /// </summary>
        public void QuitGame()
        {
            Application.Quit();
        }

        #endregion
    }
}
