/*
 * Acts as a single shared hub that builds the game's handler objects, passes frame and timer ticks
 * on to registered callbacks, and forwards gameplay, UI and data calls to those handlers. A host
 * component must reach SetComponent before Init, because Init hands it to every handler it
 * creates. Each tick kind pairs a private event with a dictionary that maps the caller's Action to
 * the wrapper delegate added to that event, so Unregister removes that same wrapper. MainMono
 * drives the Invoke methods from Update, LateUpdate and FixedUpdate and from two repeating
 * coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using System.Collections.Generic;

namespace IXRALIX {
    public class MainManager {
        /// <summary>
        /// Callers pass a plain Action or Action&lt;bool&gt;, and the Register helpers wrap it into
        /// one of these types, so the six events stay distinct.
        /// </summary>
        private delegate void UpdateEvent();
        private delegate void LastUpdateEvent();
        private delegate void FixedUpdateEvent();
        private delegate void OneSecondEvent();
        private delegate void EFSwitchEvent(bool bo);
        private delegate void FixedTimeEvent();

        static MainManager instance;
        MousePosHandle Mph;
        public LevelHandle LH;
        public AllBuildingHandle ABH;
        public AllPeopleHandle APH;
        public AllTipsHandle ATH;
        public GameDataHandle GDH;

        /// <summary>
        /// Starts as Empty, and WinHandle and FailHandle do nothing while it still has that value.
        /// </summary>
        GameState state = GameState.Empty;
        public GameState MapState = GameState.Empty;
        /// <summary>
        /// Host MonoBehaviour set by SetComponent: Init hands it to each handler, and the win
        /// picture and SDK button requests run their coroutines on it.
        /// </summary>
        public MainMono Com;

        /// <summary>
        /// These stay null until something registers, which is why each Invoke method checks for
        /// null before raising.
        /// </summary>
        private event UpdateEvent m_UpdateEvent;
        private event LastUpdateEvent m_LastUpdateEvent;
        private event FixedUpdateEvent m_FixedUpdateEvent;
        private event EFSwitchEvent m_EFSwitchEvent;
        private event OneSecondEvent m_OneSecondEvent;
        private event FixedTimeEvent m_FixedTimeEvent;
        /// <summary>
        /// Delegate equality compares target and method, so two Action instances for the same
        /// method on the same object count as one key and the second registration is refused. The
        /// stored value is the wrapper that was added to the event, and Unregister subtracts it.
        /// </summary>
        Dictionary<Action, UpdateEvent> m_dicUpdate;
        Dictionary<Action, FixedUpdateEvent> m_dicFixedUpdate;
        Dictionary<Action, LastUpdateEvent> m_dicLastUpdate;
        Dictionary<Action<bool>, EFSwitchEvent> m_dicEFSwitchEvent;
        Dictionary<Action, OneSecondEvent> m_dicOneSecondEvent;
        Dictionary<Action, FixedTimeEvent> m_dicFixedTimeEvent;

        /// <summary>
        /// Private, so Instance is the only way to get an object, and every field stays unset until
        /// SetComponent and Init run.
        /// </summary>
        private MainManager()
        {

        }

        /// <summary>
        /// Builds the object on first read and returns that same object on every later read.
        /// </summary>
        public static MainManager Instance
        {
            get
            {
                if (instance == null) {
                    instance = new MainManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Creates the six dictionaries, then the handlers, and each handler gets Com through
        /// SetCom before its own Init. Registrations tried before this runs are dropped, because
        /// the Register helpers skip while the dictionaries are null. Calling Init again replaces
        /// the dictionaries and handlers, but the wrappers already on the events stay there without
        /// dictionary entries.
        /// </summary>
        public void Init()
        {
            m_dicUpdate=new Dictionary<Action, UpdateEvent>();
            m_dicLastUpdate = new Dictionary<Action, LastUpdateEvent>();
            m_dicFixedUpdate = new Dictionary<Action, FixedUpdateEvent>();
            m_dicEFSwitchEvent = new Dictionary<Action<bool>, EFSwitchEvent>();
            m_dicOneSecondEvent = new Dictionary<Action, OneSecondEvent>();
            m_dicFixedTimeEvent = new Dictionary<Action, FixedTimeEvent>();
            GDH = new GameDataHandle();
            GDH.SetCom(Com);
            GDH.Init();
            Mph = new MousePosHandle();
            Mph.SetCom( Com );
            Mph.Init();
            LH = new LevelHandle();
            LH.SetCom( Com );
            LH.Init();
            ABH=new AllBuildingHandle();
            ABH.SetCom(Com);
            ABH.Init();
            ATH = new AllTipsHandle();
            ATH.SetCom(Com);
            ATH.Init();
            APH = new AllPeopleHandle();
            APH.SetCom( Com );
            APH.Init();
        }

        /// <summary>
        /// Calls RemoveAtAll on each handler, unloads assets that nothing references any more, and
        /// forces a full garbage collection. The handler fields keep their references afterward.
        /// </summary>
        void __RemoveAtAll()
        {
            Mph.RemoveAtAll();
            LH.RemoveAtAll();
            GDH.RemoveAtAll();
            APH.RemoveAtAll();
            ABH.RemoveAtAll();
            ATH.RemoveAtAll();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        public GameState State {
            get {
                return state;
            }
            set {
                state = value;
            }
        }

        /// <summary>
        /// Calling this before Init throws, because Mph is only created there.
        /// </summary>
        public bool IsEnterUICheck()
        {
            return Mph.IsEnterUICheck();
        }

        /// <summary>
        /// Callbacks registered here run once per frame from MainMono.Update, after its Escape key
        /// check.
        /// </summary>
        public void RegisterUpdate(System.Action callback)
        {
            __RegisterUpdate(callback);
        }

        public void UnregisterUpdate(System.Action callback)
        {
            __UnregisterUpdate(callback);
        }

        /// <summary>
        /// Runs from MainMono.LateUpdate, after every Update of the frame has finished.
        /// </summary>
        public void RegisterLastUpdate(System.Action callback)
        {
            __RegisterLastUpdate(callback);
        }

        public void UnregisterLastUpdate(System.Action callback)
        {
            __UnregisterLastUpdate(callback);
        }

        /// <summary>
        /// Raises the delegate as it stands at this moment. Because -= builds a new delegate, a
        /// callback that unregisters itself or another one during the call does not change the
        /// current pass. If one callback throws, the callbacks after it are skipped for this call.
        /// </summary>
        public void InvokeLastUpdate()
        {
            if (m_LastUpdateEvent != null)
            {
                m_LastUpdateEvent();
            }
        }

        /// <summary>
        /// Same snapshot and exception rules as InvokeLastUpdate; MainMono.Update calls it each
        /// frame.
        /// </summary>
        public void InvokeUpdate()
        {
            if (m_UpdateEvent != null)
            {
                m_UpdateEvent();
            }
        }

        /// <summary>
        /// Follows Unity's FixedUpdate rate, so these callbacks can run zero, one or several times
        /// within a rendered frame.
        /// </summary>
        public void RegisterFixedUpdate(System.Action callback)
        {
            __RegisterFixedUpdate(callback);
        }

        public void UnregisterFixedUpdate(System.Action callback)
        {
            __UnregisterFixedUpdate(callback);
        }

        public void InvokeFixedUpdate()
        {
            if (m_FixedUpdateEvent != null)
            {
                m_FixedUpdateEvent();
            }
        }

        //计时器
        public void RegisterOneSecond(System.Action callback)
        {
            // Driven by MainMono's OnOneSecond coroutine, which waits one second of scaled time
            // per call, so the callbacks pause while Time.timeScale is 0.
            __RegisterOneSecond(callback);
        }

        public void UnregisterOneSecond(System.Action callback)
        {
            __UnregisterOneSecond(callback);
        }

        public void InvokeOneSecond()
        {
            if (m_OneSecondEvent != null)
            {
                m_OneSecondEvent();
            }
        }

        /// <summary>
        /// Driven by MainMono's OnFixedTime coroutine, which waits 0.05 s of scaled time between
        /// calls. That allows at most about 20 calls per second; at 60 fps a call comes every third
        /// or fourth frame.
        /// </summary>
        public void RegisterFixedTime(System.Action callback)
        {
            __RegisterFixedTime(callback);
        }

        public void UnregisterFixedTime(System.Action callback)
        {
            __UnregisterFixedTime(callback);
        }

        public void InvokeFixedTime()
        {
            if (m_FixedTimeEvent != null)
            {
                m_FixedTimeEvent();
            }
        }

        //切图
        public void RegisterEFSwitch(System.Action<bool> callback)
        {
            // Whatever bool is passed to InvokeEFSwitch reaches every callback registered here
            // unchanged.
            __RegisterEFSwitch(callback);
        }

        public void UnregisterEFSwitch(System.Action<bool> callback)
        {
            __UnregisterEFSwitch(callback);
        }

        public void InvokeEFSwitch(bool bo)
        {
            if (m_EFSwitchEvent != null)
            {
                m_EFSwitchEvent(bo);
            }
        }

        /// <summary>
        /// MainMono.Awake calls this before Init, because Init passes Com on to each handler.
        /// </summary>
        public void SetComponent(MainMono com)
        {
            Com = com;
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public void GetWinPictrue(RawImage raw)
        {
            // Returns at once. Com loads Win.jpg from persistent data in a coroutine, so the
            // texture appears in raw on a later frame.
            Com.ReadWinPictrue(raw);
        }

        public void EnterGame()
        {
            LH.EnterGame();
        }

        public void EnterNext()
        {
            LH.EnterNext();
        }

        public void ExitGame()
        {
            LH.ExitGame();
        }

        public void RestartGame()
        {
            LH.RestartGame();
        }

        public void CheckSDKButtonCoroutine(Button button,string url)
        {
            // Returns at once; the download and the sprite assignment happen later in a coroutine
            // on Com.
            Com.CheckSDKButton(button, url);
        }

        /// <summary>
        /// 获得指定平台打包写入的路径
        /// </summary>
        public string GetWritePersistentABPath()
        {
            // Returns the same string as GetABReadPersistentPath on every platform. Both return
            // null outside Android, iOS and Windows.
            return __GetWritePersistentABPath();
        }

        /// <summary>
        /// 获得指定平台打包持久化下读数据的路径
        /// </summary>
        public string GetReadPersistentABPath()
        {
            return __GetReadPersistentABPath();
        }

        /// <summary>
        /// 获得指定平台打包持久化下读数据的路径
        /// </summary>
        public string GetABReadPersistentPath()
        {
            return __GetABReadPersistentPath();
        }

        /// <summary>
        /// 获得Streaming下读数据的路径
        /// </summary>
        public string GetReadStreamingABPath()
        {
            return __GetReadStreamingABPath();
        }

        #region GameData
        public GameData GetGameData()
        {
            return GDH.m_GameData;
        }
        public void SaveGameData()
        {
            GDH.SaveJson_GameData();
        }
        #endregion

        #region LevelHandle

        public void CreateMap( int level )
        {
            __CreateMap( level );
        }
        
        public void WinHandle()
        {
            __WinHandle();
        }

        public void FailHandle()
        {
            __FailHandle();
        }

        public void ResetAtAll()
        {
            __ResetAtAll();
        }

        public void Resurgence()
        {
            __Resurgence();
        }
        #endregion

        #region AllPeopleHandle

        public void CreatePeople(Vector3 pos,Transform parent)
        {
            APH.CreatePeople(pos,parent);
        }

        public void IntoUsePeopleDic(GameObject obj,SinglePeopleCtrl singlePeopleCtrl)
        {
            APH.IntoUsePeopleDic(obj,singlePeopleCtrl);
        }

        public void RemoveUsePeopleDic(SinglePeopleCtrl peopleCtrl)
        {
            APH.RemoveUsePeopleDic(peopleCtrl);
        }

        public SinglePeopleCtrl GetSinglePeopleCtrl(GameObject obj)
        {
            return APH.GetSinglePeopleCtrl(obj);
        }
        #endregion

        #region AllBuildingHandle
        public bool IsHaveJianPiaoKou()
        {
            return ABH.IsHaveJianPiaoKou();
        }

        public void FindJianPiaoKou(SinglePeopleCtrl peopleCtrl)
        {
            ABH.FindJianPiaoKou(peopleCtrl);
        }
        public bool FindAnJianKou(SinglePeopleCtrl peopleCtrl)
        {
            return ABH.FindAnJianKou(peopleCtrl);
        }

        public bool FindWaitCarPos(SinglePeopleCtrl peopleCtrl)
        {
            return ABH.FindWaitCarPos(peopleCtrl);
        }
        public bool CheckGetOnCar(SinglePeopleCtrl peopleCtrl)
        {
            return ABH.CheckGetOnCar(peopleCtrl);
        }
        public bool FindPlatformPos(SinglePeopleCtrl peopleCtrl)
        {
            return ABH.FindPlatformPos(peopleCtrl);
        }
        public bool CheckGetOnRocket(SinglePeopleCtrl peopleCtrl)
        {
            return ABH.CheckGetOnRocket(peopleCtrl);
        }

        public void ActiveAllWaitCarStationCtrlList(int count)
        {
            ABH.ActiveAllWaitCarStationCtrlList(count);
        }

        public void JianPiaoKouUpModel(int id)
        {
            ABH.JianPiaoKouUpModel(id);
        }
        public void AnJianKouUpModel(int id)
        {
            ABH.AnJianKouUpModel(id);
        }
        public void RailwayUpModel()
        {
            ABH.RailwayUpModel();
        }
        public void RocketUpModel(int id)
        {
            ABH.RocketUpModel(id);
        }
        public void JianPiaoPeopleUpModel(int id)
        {
            ABH.JianPiaoPeopleUpModel(id);
        }
        public void AnJianPeopleUpModel(int id)
        {
            ABH.AnJianPeopleUpModel(id);
        }
        #endregion

        #region AllTips
        public void IntoTipPool(SingleTipCtrl singleTipCtrl)
        {
            ATH.IntoPool(singleTipCtrl);
        }
        /// <summary>
        /// When omitted, gold is 0 and time is 1.5; both go to ATH as given.
        /// </summary>
        public void CreateTip(Transform target,Vector3 pos,TipType id,long gold=0, float time = 1.5f)
        {
            ATH.CreateTip(target,pos,id,gold,time);
        }
        #endregion

        /// <summary>
        /// The coin change goes through GDH first. The coin text only shakes when UIManager returns
        /// a Panel_Game, and the coins are added either way. GetPanel is looked up twice, once for
        /// the check and once for the call.
        /// </summary>
        public void GetCoin(long coin)
        {
            GDH.GetCoin(coin);
            if (UIManager.Instance.GetPanel<Panel_Game>()!=null)
            {
                UIManager.Instance.GetPanel<Panel_Game>().CoinTextShake();
            }
        }

        /// <summary>
        /// The four Show*Panel methods follow the same steps: button sound, open the panel at
        /// Normal level, move the camera to a fixed vector for that panel, and set the field of
        /// view to 60. Only the panel type and the vector differ.
        /// </summary>
        public void ShowJianPiaoPanel()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn, false);
            UIManager.Instance.ShowPanel<Panel_JianPiao>(panelLevel.Normal);
            ToolsManager.Instance.SetAnimCamera(new Vector3(0.615689f, 21.5f, -39.42611f), 0.5f,null);
            ToolsManager.Instance.SetFieldOfView(60f, 0.5f);
        }

        public void ShowAnJianPanel()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn, false);
            UIManager.Instance.ShowPanel<Panel_AnJian>(panelLevel.Normal);
            ToolsManager.Instance.SetAnimCamera(new Vector3(17.6f, 21.5f, -24.5f), 0.5f, null);
            ToolsManager.Instance.SetFieldOfView(60f, 0.5f);
        }

        public void ShowRailwayPanel()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn, false);
            UIManager.Instance.ShowPanel<Panel_Railway>(panelLevel.Normal);
            ToolsManager.Instance.SetAnimCamera(new Vector3(21.1f, 21.5f, -14.4f), 0.5f, null);
            ToolsManager.Instance.SetFieldOfView(60f, 0.5f);
        }
        public void ShowRocketPanel()
        {
            ToolsManager.Instance.PlayAudio(AudioConst.btn, false);
            UIManager.Instance.ShowPanel<Panel_Rocket>(panelLevel.Normal);
            ToolsManager.Instance.SetAnimCamera(new Vector3(18.11748f, 21.5f, 1.961212f), 0.5f, null);
            ToolsManager.Instance.SetFieldOfView(60f, 0.5f);
        }

        void __RegisterLastUpdate(System.Action callback)
        {
            // Wraps callback.Invoke in the event's delegate type, records the pair, then
            // subscribes the wrapper. Unlike the other Register helpers, this one logs when it
            // skips, which happens both before Init and for a callback that is already registered.
            if (m_dicLastUpdate!=null&&!m_dicLastUpdate.ContainsKey(callback))
            {
                var e = new LastUpdateEvent(callback.Invoke);
                m_dicLastUpdate.Add(callback, e);
                m_LastUpdateEvent += e;
            }
            else
            {
                Debug.Log("MainManager __RegisterLastUpdate m_dicUpdate is null or has Key");
            }
        }

        void __UnregisterLastUpdate(System.Action callback)
        {
            // Does nothing for an Action that was never registered, or before Init. Otherwise the
            // stored wrapper is taken from the dictionary, so the delegate that was added is the
            // one removed.
            if (m_dicLastUpdate!=null&&m_dicLastUpdate.ContainsKey(callback))
            {
                var e = m_dicLastUpdate[callback];
                m_LastUpdateEvent -= e;
                m_dicLastUpdate.Remove(callback);
            }
        }

        void __RegisterUpdate(System.Action callback)
        {
            // Same pattern as __RegisterLastUpdate, but a duplicate or pre-Init call is ignored
            // without a log. Example: registering one Action twice leaves a single wrapper, so it
            // runs once per frame, and one Unregister removes it completely.
            if (m_dicUpdate!=null&&!m_dicUpdate.ContainsKey(callback))
            {
                var e = new UpdateEvent(callback.Invoke);
                m_dicUpdate.Add(callback, e);
                m_UpdateEvent += e;
            }
        }

        void __UnregisterUpdate(System.Action callback)
        {
            if (m_dicUpdate!=null&&m_dicUpdate.ContainsKey(callback))
            {
                var e = m_dicUpdate[callback];
                m_UpdateEvent -= e;
                m_dicUpdate.Remove(callback);
            }
        }

        void __RegisterFixedUpdate(System.Action callback)
        {
            if (m_dicFixedUpdate!=null&&!m_dicFixedUpdate.ContainsKey(callback))
            {
                var e = new FixedUpdateEvent(callback.Invoke);
                m_dicFixedUpdate.Add(callback, e);
                m_FixedUpdateEvent += e;
            }
        }

        void __UnregisterFixedUpdate(System.Action callback)
        {
            if (m_dicFixedUpdate!=null&&m_dicFixedUpdate.ContainsKey(callback))
            {
                var e = m_dicFixedUpdate[callback];
                m_FixedUpdateEvent -= e;
                m_dicFixedUpdate.Remove(callback);
            }
        }

        void __RegisterOneSecond(System.Action callback)
        {
            if (m_dicOneSecondEvent!=null&&!m_dicOneSecondEvent.ContainsKey(callback))
            {
                var e = new OneSecondEvent(callback.Invoke);
                m_dicOneSecondEvent.Add(callback, e);
                m_OneSecondEvent += e;
            }
        }

        void __UnregisterOneSecond(System.Action callback)
        {
            if (m_dicOneSecondEvent!=null&&m_dicOneSecondEvent.ContainsKey(callback))
            {
                var e = m_dicOneSecondEvent[callback];
                m_OneSecondEvent -= e;
                m_dicOneSecondEvent.Remove(callback);
            }
        }

        void __RegisterFixedTime(System.Action callback)
        {
            if (m_dicFixedTimeEvent!=null&&!m_dicFixedTimeEvent.ContainsKey(callback))
            {
                var e = new FixedTimeEvent(callback.Invoke);
                m_dicFixedTimeEvent.Add(callback, e);
                m_FixedTimeEvent += e;
            }
        }

        void __UnregisterFixedTime(System.Action callback)
        {
            if (m_dicFixedTimeEvent!=null&&m_dicFixedTimeEvent.ContainsKey(callback))
            {
                var e = m_dicFixedTimeEvent[callback];
                m_FixedTimeEvent -= e;
                m_dicFixedTimeEvent.Remove(callback);
            }
        }

        void __RegisterEFSwitch(System.Action<bool> callback)
        {
            if (m_dicEFSwitchEvent != null && !m_dicEFSwitchEvent.ContainsKey(callback))
            {
                // Wraps Action<bool>.Invoke so the bool given to InvokeEFSwitch reaches the
                // callback.
                var e = new EFSwitchEvent(callback.Invoke);
                m_dicEFSwitchEvent.Add(callback, e);
                m_EFSwitchEvent += e;
            }
        }

        void __UnregisterEFSwitch(System.Action<bool> callback)
        {
            if (m_dicEFSwitchEvent != null && m_dicEFSwitchEvent.ContainsKey(callback))
            {
                var e = m_dicEFSwitchEvent[callback];
                m_EFSwitchEvent -= e;
                m_dicEFSwitchEvent.Remove(callback);
            }
        }

        //重置一切数据
        void __ResetAtAll()
        {
            // Clears pending ToolsManager delays, calls LH.Reset and UIManager.ResetAtAll, stops
            // all audio, then unloads unreferenced assets and forces a garbage collection.
            ToolsManager.Instance.RemoveAllDelay();
            LH.Reset();
            UIManager.Instance.ResetAtAll();
            ToolsManager.Instance.StopAudtioAtAll();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
        //复活
        void __Resurgence()
        {
            // Follows the reset steps but calls LH.EnterGame instead of LH.Reset and does not call
            // UIManager.ResetAtAll.
            ToolsManager.Instance.RemoveAllDelay();
            LH.EnterGame();
            ToolsManager.Instance.StopAudtioAtAll();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        void __CreateMap(int level)
        {
            // Builds the Resources path from the level number; for example, level 3 gives LV/Lv_3.
            // Whatever ResourcesLoad returns is discarded here.
            ToolsManager.Instance.ResourcesLoad("LV/Lv_"+level);
        }

        void __WinHandle()
        {
            // Once past the Empty check, State becomes Stop. Stop itself is not checked, so a
            // repeated call sets it again and logs again.
            if (State == GameState.Empty)
            {
                return;
            }
            State = GameState.Stop;
            LogMag.Log("胜利");
        }

        void __FailHandle()
        {
            // Same Empty guard and Stop transition as __WinHandle. In addition, every call that
            // passes the guard sets the PlayerPrefs key GetSoulTimeByVedio to 10.
            if (State == GameState.Empty)
            {
                return;
            }
            State = GameState.Stop;
            LogMag.Log("失败了*****************************");
            PlayerPrefs.SetInt("GetSoulTimeByVedio", 10);
        }

        //获得指定平台打包持久化下读数据的路径
        public string __GetABReadPersistentPath()
        {
            // Example on Android: persistentDataPath plus /Android/. Any platform without a case,
            // such as the macOS editor or a Linux player, falls through to null, so callers must
            // handle null.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return Application.persistentDataPath + "/Android/";

                case RuntimePlatform.IPhonePlayer:
                    return Application.persistentDataPath + "/IOS/";

                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return Application.persistentDataPath + "/Windows/";
            }

            return null;

        }
                //获得指定平台打包写入的路径
        public string __GetWritePersistentABPath()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return Application.persistentDataPath + "/Android/";

                case RuntimePlatform.IPhonePlayer:
                    return Application.persistentDataPath + "/IOS/";

                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return Application.persistentDataPath + "/Windows/";
            }

            return null;

        }

        //获得指定平台打包持久化下读数据的路径
        public string __GetReadPersistentABPath()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return "file://" + Application.persistentDataPath + "/Android/";

                case RuntimePlatform.IPhonePlayer:
                    return "file://" + Application.persistentDataPath + "/IOS/";

                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return Application.persistentDataPath + "/Windows/";
            }

            return null;

        }

        //获得Streaming下读数据的路径
        public string __GetReadStreamingABPath()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return Application.streamingAssetsPath + "/Android/";

                case RuntimePlatform.IPhonePlayer:
                    return "file://" + Application.streamingAssetsPath + "/IOS/";

                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return Application.streamingAssetsPath + "/Windows/";
            }

            return null;

        }
    }
}
