/*
 * Boots the managers in Awake, then turns Unity's Update, LateUpdate and FixedUpdate callbacks and
 * two endless coroutines into MainManager's tick events. MainManager is not a MonoBehaviour, so
 * this object also runs asynchronous work as coroutines: loading pictures into RawImages, fetching
 * remote textures, filling SDK buttons and loading asset bundles. Results arrive on a later frame
 * through the RawImage, Button or callback passed in. Every coroutine stops if this GameObject is
 * deactivated or destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;
using System;
using LightGameSDK.Service;
using System.Collections.Generic;

namespace IXRALIX {
    public class MainMono : MonoBehaviour {

        public Transform m_tranCanvas;
        public Transform m_tranEffectGroup;
        public Transform m_tranBg;

        public Transform m_tranBoxGroup;

        public RenderTexture m_renGet;
        public RenderTexture m_renWin;

        //背景音机，音效机正常机，音效机循环机
        public AudioSource m_auBG;
        /// <summary>
        /// CreateAudio clones this source's GameObject to fill m_listAudio.
        /// </summary>
        public AudioSource m_auFront;
        public AudioSource m_auFrontLoop;
        //音效数组切换
        public List<AudioSource> m_listAudio;
        //音效数组机总量
        public int AudioNumber;

        public TextAsset m_txtDataName;
        public TextAsset m_txtDataIcon;
                
        public Camera UICamera;

        public Color[] defaultHouseBgColor;


        /// <summary>
        /// Audio sources are created first. Each manager gets this component before its Init, and
        /// MainManager initialises before the other three. EnterGame runs only after all four
        /// managers are initialised, and the tick coroutines start after that.
        /// Application.targetFrameRate asks for 60 frames per second, which sets the Update tick
        /// rate where the platform honours it.
        /// </summary>
        void Awake()
        {
            CreateAudio();
            Application.targetFrameRate = 60;
            MainManager.Instance.SetComponent( this );
            MainManager.Instance.Init();
            ToolsManager.Instance.SetComponent( this );
            ToolsManager.Instance.Init();
            DataManager.Instance.SetComponent( this );
            DataManager.Instance.Init();
            UIManager.Instance.SetComponent( this );
            UIManager.Instance.Init();
            MainManager.Instance.EnterGame();
            StartCoroutine( OnOneSecond() );
            StartCoroutine( OnFixedTime() );
            ToolsManager.Instance.PlayBgAudio(0, false);
            // The SDK is initialised last, after EnterGame and the first background audio call.
            sDKManager.Init();
        }

        void FixedUpdate()
        {
            MainManager.Instance.InvokeFixedUpdate();
        }

        void LateUpdate()
        {
            // LateUpdate runs after every Update in the frame, so LastUpdate callbacks see the
            // results of this frame's Update callbacks.
            MainManager.Instance.InvokeLastUpdate();
        }

        void Update()
        {
            // GetKeyDown is true on the frame the key goes down only, so a held key shows the panel
            // once. On Android, Escape is the back button.
            if (Input.GetKeyDown( KeyCode.Escape ))
            {
                UIManager.Instance.ShowPanel<Panel_Quit>( panelLevel.Normal ).ChoosePanel( false );
            }
            // Frame callbacks still run after the Escape check, even on the frame the quit panel
            // opens.
            MainManager.Instance.InvokeUpdate();
        }

        /// <summary>
        /// Never ends on its own. The first call comes one second after Awake, and calls pause
        /// while Time.timeScale is 0.
        /// </summary>
        IEnumerator OnOneSecond()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                MainManager.Instance.InvokeOneSecond();
            }
        }

        /// <summary>
        /// Same loop with 0.05 s waits. It resumes only on a frame, so the real spacing is rounded
        /// up to frame boundaries.
        /// </summary>
        IEnumerator OnFixedTime()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.05f);
                MainManager.Instance.InvokeFixedTime();
            }
        }

        #region 读取网络图片的使用
        public void ReadPictrue(int index, RawImage raw)
        {
            __ReadPictrue(index, raw);
        }
        /// <summary>
        /// The bundled picture is used first; the persistent file is tried only when
        /// __GetHouseDefault reports nothing. Example: index 40 skips Resources and loads
        /// House40.jpg from persistentDataPath.
        /// </summary>
        void __ReadPictrue(int index, RawImage raw)
        {
            //加载文件
            if (!__GetHouseDefault(index, raw))
            {
                string path = "file:///" + Application.persistentDataPath + "/House" + index + ".jpg";
                StartCoroutine(LoadImage(path, raw));
            }

        }

        bool __GetHouseDefault(int index, RawImage raw)
        {
            // Indices up to 36, including zero and negatives, are looked up in Resources as
            // LobbyPicture/house plus the index; larger ones return false without a lookup. The
            // result is assigned even when it is null, so a missing resource clears raw before
            // __ReadPictrue starts the file load.
            if (index <=36)
            {
                Texture t= Resources.Load("LobbyPicture/house" + index) as Texture;
                if (raw != null)
                {
                    raw.texture = t;
                }
                if (t != null)
                {
                    return true;
                }
                
                return false;
            }
            else
            {
                return false;
            }
        }

        public void ReadNetImage(string pathf,Action<System.Object> callback)
        {
            // The callback gets the Texture only on success; on failure it is never called.
            StartCoroutine(LoadImage(pathf, callback));
        }

        public void ReadWinPictrue(RawImage raw)
        {
            __ReadWinPictrue(raw);
        }

        void __ReadWinPictrue(RawImage raw)
        {
            //加载文件
            string path = "file:///" + Application.persistentDataPath + "/Win.jpg";
            StartCoroutine(LoadImage(path, raw));
        }
        #endregion
        #region 
        public void ReadNetImage2(string pathf, Vector2 size, RawImage raw)
        {
            // raw is not null-checked before GetTexture assigns to it.
            StartCoroutine(GetTexture(pathf, size, raw));
        }
        #endregion
        #region SDK测试

        public LightGameSDK.Service.SDKManager sDKManager;

        /// <summary>
        /// Any failed load puts the fallback texture from Resources into raw. A null raw is allowed
        /// and simply discards the result. The using block disposes the WWW when the coroutine
        /// finishes.
        /// </summary>
        public IEnumerator LoadImage(string path, RawImage raw)
        {
            using (WWW www = new WWW(path))
            {
                yield return www;
                // check for errors
                if (www.error != null)
                {
                    if (raw != null)
                    {
                        raw.texture = Resources.Load("Default/6666667") as Texture;
                    }
                }
                else if (www.isDone)
                {
                    if (raw != null)
                    {
                        raw.texture = www.texture;
                    }
                }
                else
                {
                    if (raw != null)
                    {
                        raw.texture = Resources.Load("Default/6666667") as Texture;
                    }
                }
            }
        }
        /// <summary>
        /// The callback runs only when there is no error. Otherwise nothing is reported.
        /// </summary>
        IEnumerator LoadImage(string pathf,Action<System.Object> callback)
        {
            using (WWW www = new WWW(pathf))
            {
                yield return www;
                // check for errors
                if (www.error == null && www.isDone)
                {
                    if (callback != null)
                    {
                        callback?.Invoke(www.texture);
                    }
                }
            }
        }

        /// <summary>
        /// The size only sets up the first Texture2D; LoadImage then resizes it to the downloaded
        /// image's own dimensions. The two 0.01 s waits spread the assignment and
        /// UnloadUnusedAssets over separate frames. A network error is logged and leaves raw
        /// untouched.
        /// </summary>
        IEnumerator GetTexture(string pathf, Vector2 size, RawImage raw)
        {
            using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Get(pathf))
            {
                yield return www.Send();

                if (www.isNetworkError)
                {
                    LogMag.Log(www.error);
                }
                else
                {
                    int w= (int)size.x;
                    int h = (int)size.y;
                    byte[] b= www.downloadHandler.data;
                    Texture2D texture = new Texture2D(w, h);
                    texture.LoadImage(b);
                    yield return new WaitForSeconds(0.01f);
                    raw.texture = texture;
                    yield return new WaitForSeconds(0.01f);
                    Resources.UnloadUnusedAssets();
                }
            }
        }
        #endregion

        /// <summary>
        /// Clones m_auFront's GameObject AudioNumber times and parents each clone under this
        /// object, so every clone carries its AudioSource settings. An AudioNumber of 0 or less
        /// gives an empty list.
        /// </summary>
        void CreateAudio()
        {
            m_listAudio = new List<AudioSource>();
            for (int i = 0; i < AudioNumber; i++)
            {
                GameObject g = Instantiate(m_auFront.gameObject);
                if (g != null)
                {
                    AudioSource a = g.GetComponent<AudioSource>();
                    g.transform.SetParent(this.gameObject.transform);
                    m_listAudio.Add(a);
                }
            }
        }

        /// <summary>
        /// 资源检测
        /// </summary>
        public void CheckSDKButton(Button button, string url)
        {
            StartCoroutine(CheckSDKButtonCoroutine(button, url));
        }

        /// <summary>
        /// Polls isDone each frame, then builds a sprite over the whole texture with a centred
        /// pivot and sizes the image to it. An inactive button is switched on only after its sprite
        /// is set. The WWW is disposed by hand at the end.
        /// </summary>
        IEnumerator CheckSDKButtonCoroutine(Button button, string url)
        {
            WWW targetFile = new WWW(url);
            yield return new WaitUntil(()=> { return targetFile.isDone; });
            Texture2D texture2D = targetFile.texture;
            Sprite targetSprite = Sprite.Create(targetFile.texture, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
            var image = button.GetComponent<Image>();
            image.sprite = targetSprite;
            image.SetNativeSize();
            if (!button.gameObject.activeInHierarchy)
            {
                button.gameObject.SetActive(true);
            }
            targetFile.Dispose();
        }


        public void GetAssetBundle(string path, Action<AssetBundle> callback)
        {
            StartCoroutine(__GetAssetBundle(path, callback));
        }
        /// <summary>
        /// The callback fires only when it is non-null and ToolsManager.CheckIsLoad(path) returns
        /// true; otherwise the download is dropped and the caller hears nothing. A failed
        /// LoadFromMemory, whether it throws or returns null, reaches the callback as null, so
        /// callbacks must accept null. The WWW is disposed in every case.
        /// </summary>
        IEnumerator __GetAssetBundle(string path, Action<AssetBundle> callback)
        {
            WWW bundle = new WWW(path);
            yield return bundle;
            if (callback != null && ToolsManager.Instance.CheckIsLoad(path))
            {
                Byte[] bytes = bundle.bytes;
                AssetBundle asset = null;
                try
                {
                    asset = AssetBundle.LoadFromMemory(bytes);
                }
                catch 
                {
                    LogMag.Log("加载资源出错:"+path);
                }
                callback(asset);
            }
            bundle.Dispose();
        }
    }
}
