/*
 * Single shared entry point holding one of each tool handle: capture, delays, audio, effects,
 * camera, math and AssetBundles. Most public methods just forward to one of them. The required
 * order is Instance, then SetComponent with the MainMono, then Init, because Init hands Com to the
 * handles and several initialise from it immediately. The class also has its own helpers for
 * Resources loading, platform-specific AssetBundle paths, a repeating-key XOR codec and object
 * activation.
 */
using System ;
using System . Collections . Generic ;
using System . IO ;
using System . Text ;
using UnityEngine ;
using UnityEngine . SceneManagement ;
using UnityEngine . UI ;

namespace IXRALIX
{
    public class ToolsManager
    {
        /// <summary>
        /// Init passes the current value to the handles; a later SetComponent call only changes
        /// this field and is not forwarded to them.
        /// </summary>
        public MainMono Com;

        public PictureHandle PH ;   //截屏工具
        public DelayHandle DH ;     //延时工具
        public AudioHandle AH ;     //音频管理
        public EffectHandle EH ;    //效果管理
        public CameraHandle CaH ;    //镜头管理
        public MathHandle MH ;      //数学公式

        public ABHandle ABH ;     //AB包管理

        /// <summary>
        /// Created lazily by Instance; the private constructor keeps outside code from making
        /// another instance.
        /// </summary>
        private static ToolsManager instance ;

        private ToolsManager ( )
        {
        }

        /// <summary>
        /// Must follow SetComponent, because AH, EH, MH and ABH run Init right after SetCom, and
        /// MH.Init reads the canvas from Com. Calling Init again replaces every handle with a new
        /// one.
        /// </summary>
        public void Init ( )
        {
            PH = new PictureHandle ( ) ;
            PH . SetCom ( Com ) ;

            // DH gets no SetCom call; only the delay methods below use it.
            DH = new DelayHandle ( ) ;

            AH = new AudioHandle ( ) ;
            AH . SetCom ( Com ) ;
            AH . Init ( ) ;

            EH = new EffectHandle ( ) ;
            EH . SetCom ( Com ) ;
            EH . Init ( ) ;

            CaH = new CameraHandle ( ) ;
            CaH . SetCom ( Com ) ;
            
            MH = new MathHandle ( ) ;
            MH . SetCom ( Com ) ;
            MH . Init ( ) ;

            ABH = new ABHandle ( ) ;
            ABH . SetCom ( Com ) ;
            ABH . Init ( ) ;
        }

        /// <summary>
        /// Requires Init to have run, since the handles are called without the null checks that
        /// FixedUpdata and RemoveAllDelay use.
        /// </summary>
        public void RemoveAtAll ( )
        {
            PH . RemoveAtAll ( ) ;
            DH . RemoveAtAll ( ) ;
            AH . RemoveAtAll ( ) ;
            EH . RemoveAtAll ( ) ;
            ABH . RemoveAtAll ( ) ;
            CaH . RemoveAtAll ( ) ;
        }
        
        public void RemoveAtAllEffect ( )
        {
            EH . RemoveAtAll( ) ;
        }

        public  void FixedUpdata ( )
        {
            // The null check lets this run every physics step even before Init has created CaH.
            if ( CaH != null )
                CaH . FixedUpdate ( ) ;
        }


        public static ToolsManager Instance
        {                                           //封装一个静态属性做个单例
            get
            {
                if ( instance == null )
                    instance = new ToolsManager ( ) ;
                return instance ;
            }
        }

        //======================截屏========================
        public Texture SavePictrue ( int index )
        {
            // PH's new Texture2D is returned as its base Texture type, and each call yields a
            // separate texture.
            return PH . SavePictrue ( index ) ;
        }

        public Texture SaveWinPictrue ( )
        {
            return PH . SaveWinPictrue ( ) ;
        }


        //====================变量绑定======================

        public void SetComponent ( MainMono com )
        {
            Com = com ;
        }

        public strDelay DelayCall ( float time , Action callback )
        {
            return DH . DelayCall ( time , callback ) ;
        }

        public strDelay DelayCallUnScale ( float time , Action callback )
        {
            return DH . DelayCallUnScale ( time , callback ) ;
        }

        public void RemoveDelay ( strDelay data )
        {
            DH . RemoveDelay ( data ) ;
        }

        public void ShowDelayLog ( )
        {
            DH . ShowDelayLog ( ) ;
        }

        public void PlayBgAudio ( int index , bool loop = false )
        {
            AH . PlayBGIndex ( index ) ;
        }

        public void PlayAudio ( int index , bool loop = false )
        {
            AH . PlayIndex ( index , loop ) ;
        }

        public void StopAudio ( int index )
        {
            AH . StopIndex ( index ) ;
        }

        public void StopAudtioAtAll ( )
        {
            AH . StopAtAll ( ) ;
        }

        public void SwitchBgAudio ( bool bo )
        {
            AH . SwitchBgAudio ( bo ) ;
        }

        public void SwitchAudioAtAll ( bool bo )
        {
            AH . SwitchAudioAtAll ( bo ) ;
        }

        public void ChangeYinXiaoValue ( float value )
        {
            AH . ChangeYinXiaoValue ( value ) ;
        }

        public void ChangeBgValue ( float value )
        {
            AH . ChangeBgValue ( value ) ;
        }

        public GameObject ShowTipsEffect ( string str , Vector3 pos , string info , bool pool = false , Transform parent = null , Action < GameObject > callback = null )
        {
            return EH . ShowTipsEffect ( str , pos , info , pool , parent , callback ) ;
        }

        public GameObject ShowEffect ( string str , Vector3 pos , Vector3 rota , float lifeSeconds = 0 , bool pool = false , Transform parent = null , Action < GameObject > callback = null )
        {
            return EH . ShowEffect ( str , pos , rota , lifeSeconds , pool , parent , callback ) ;
        }

        public GameObject ShowEffectPool ( string str , Vector3 pos , Vector3 rota , float lifeSeconds = 0 , Transform parent = null , Action < GameObject > callback = null )
        {
            return EH . ShowEffectPool ( str , pos , rota , lifeSeconds , parent , callback ) ;
        }

        public void ShowTextEffect ( string str , Vector3 pos , Vector3 rota , float lifeSeconds = 0 , Transform parent = null , string parameter = "" , Action < GameObject > callback = null )
        {
            EH . ShowTextEffect ( str , pos , rota , lifeSeconds , parent , parameter , callback ) ;
        }

        public void HideEffect ( GameObject obj )
        {
            EH . HideEffect ( obj ) ;
        }

        public void SetCamera ( Vector3 pos )
        {
            CaH . SetCameraPos ( pos ) ;
        }

        public void SetMandatoryCamera ( Vector3 pos )
        {
            CaH . SetMandatoryCamera ( pos ) ;
        }
        public void SetMandatoryCameraRota ( Vector3 rota )
        {
            CaH . SetMandatoryCameraRota ( rota ) ;
        }
        
        public void SetMandatoryCameraLocalPos ( Vector3 pos )
        {
            CaH . SetMandatoryCameraLocalPos ( pos ) ;
        }
        
        public void SetAnimCamera ( Vector3 pos , float time , Action callback = null )
        {
            CaH . AnimSetToPos ( pos , time , callback ) ;
        }
        public void SetAnimCamera2 ( Vector3 pos , float time , Vector3 rota , Action callback = null )
        {
            CaH . AnimSetToPos ( pos , time , rota , callback ) ;
        }
        public void SetAnimCamera2 ( Vector3 pos )
        {
            CaH . AnimSetToPos2 ( pos ) ;
        }

        public void SetFieldOfView ( float view , float time = 0.5f )
        {
            CaH . SetFieldOfView ( view , time ) ;
        }

        public Vector3 GetCameraPos ( )
        {
            return CaH . GetCameraPos ( ) ;
        }

        public void RemoveAllDelay ( )
        {
            // The null check lets this run before Init without throwing.
            if ( DH != null )
            {
                DH . RemoveAtAll ( ) ;
            }
        }

        public GameObject ResourcesLoad ( string str , Vector3 pos , Quaternion rota ,Transform parent )
        {
            return __ResourcesLoad ( str , pos , rota ,parent) ;
        }

        public GameObject ResourcesLoad ( string str )
        {
            // Spawns at the origin with no rotation and no parent.
            return __ResourcesLoad ( str , Vector3 . zero , Quaternion . identity , null ) ;
        }

        public Texture ResourcesLoadTexture ( string str  )
        {
            return __ResourcesLoadTexture ( str ) ;
        }

        public byte [ ] LoadDataConfig ( string path )
        {
            return __LoadDataConfig ( path ) ;
        }

        public Material ResourcesLoadMaterial ( string str  )
        {
            return __ResourcesLoadMaterial ( str ) ;
        }

        public void DestroyObj ( GameObject obj )
        {
            __DestroyObj ( obj ) ;
        }
        
        public void GetPictrue ( int index , RawImage raw )
        {
           // Goes straight to Com, so it needs SetComponent but not Init.
           Com.ReadPictrue ( index , raw );
        }
        public void ReadNetImage2 ( string pathf , Vector2 size, RawImage raw )
        {
            Com . ReadNetImage2 ( pathf , size , raw   );
        }
        
        
        public  Vector3 GetIntersectionXZ( Vector3 lineAStart , Vector3 lineAEnd , Vector3 lineBStart , Vector3 lineBEnd )
        {
            return MH.GetIntersectionXZ( lineAStart , lineAEnd,lineBStart , lineBEnd ) ;
        }
        
        public  Vector3 GetIntersectionXY( Vector3 lineAStart , Vector3 lineAEnd , Vector3 lineBStart , Vector3 lineBEnd )
        {
            return MH.GetIntersectionXY(lineAStart , lineAEnd , lineBStart , lineBEnd) ;
        }
        
        
        public  Vector3 RotaFormCenterXY ( float angle , Vector3 v3 )
        {
            return MH . RotaFormCenterXY ( angle , v3 ) ;
        }

        public  Vector3 RotaFormCenterXZ ( float angle , Vector3 v3 )
        {
            return MH . RotaFormCenterXZ ( angle , v3 ) ;
        }
        
        public  Vector3 GetCirclePoint ( Vector3 pos , float radius )
        {
            return MH . GetCirclePoint ( pos , radius ) ;
        }
        
        public  Vector2 RotaFormCenterXY ( float angle , Vector2 v2 )
        {
            return MH . RotaFormCenterXY ( angle , v2 ) ;
        }
        
        public  Vector3 Pos3D2Panel ( Vector3 pos3d )
        {
            return MH . Pos3D2Panel ( pos3d ) ;
        }
        

        public bool IsInSidePloy ( List < Vector2 > points , Vector2 chkP )
        {
            return MH.IsInSidePloy ( points , chkP ) ;
        }

        public AudioClip GetAudio ( int index )
        {
            return AH . GetAudio ( index ) ;
        }

        public  Vector2 GetPanelReferenceResolution ( )
        {
            // Throws before Init because MH is null until then. The value is the one MH.Init
            // computed.
            return MH.PanelReferenceResolution ;
        }

        private void EncryptFile ( string resFile )
        {
            __EncryptFile ( resFile ) ;   
        }

        public byte [ ] Decode ( byte [ ] data_bytes )
        {
            // The XOR is applied to data_bytes in place, and the same array is returned.
            return __Decode ( data_bytes ) ;
        }

        //<---------AB包加载--------------------->

        public void ABLoadPanelAsync ( string str , Action < GameObject > callback , panelLevel level = panelLevel.Normal )
        {
            ABH . ABLoadPanelAsync ( str , callback , level ) ;
        }
        public GameObject ABLoadPanel ( string str  , panelLevel level = panelLevel.Normal )
        {
            return ABH . ABLoadPanel ( str , level );
        }

        public void ABLoadObjAsync ( string str , Vector3 pos , Quaternion rota , Transform parent , Action < GameObject > callback )
        {
            ABH . ABLoadObjAsync( str , pos , rota , parent , callback ) ;
        }

        public void ABLoadObjAsync ( string str , Action < GameObject > callback )
        {
            ABH . ABLoadObjAsync ( str , Vector3 . zero , new Quaternion ( 0 , 0 , 0 , 0 ) , null , callback ) ;
        }

        public void ABLoadAnyAsync < T > ( string str , Action < T > callback ) where T : UnityEngine . Object 
        {
            ABH . ABLoadAnyAsync < T >(str,callback) ;
        }

        public bool CheckIsLoad ( string str )
        {
	        return ABH . CheckIsLoad ( str ) ;
        }
        
        public int Str2Int ( string str )
        {
	        return MH.Str2Int ( str ) ;
        }

        public float Str2Float ( string str )
        {
	        return MH . Str2Float ( str ) ;
        }
        public string CoinToString ( long coin )
        {
	        return MH . CoinToString ( coin ) ;
        }
        public string GetWritePersistentABPath ( ) 
        {
	        return __GetWritePersistentABPath ( ) ;
        }

        public string GetReadPersistentABPath ( )
        {
	        return __GetReadPersistentABPath ( ) ;
        }
        
        public string GetABReadPersistentPath ( )
        {
	        return __GetABReadPersistentPath ( ) ;
        }

        public string GetReadStreamingABPath( ) 
        {
	        return __GetReadStreamingABPath ( ) ;
        }

        public string GetReadStreamingBasePath ( )
        {
	        return __GetReadStreamingBasePath ( ) ;
        }

        public void SwitchObj(GameObject  obj ,  bool  bo )
        {
            __SwitchObj ( obj , bo ) ;
        }
        
        public Vector2 GetV2ByWorldPos(Vector3 vector3)
        {
            return __GetV2ByWorldPos(vector3);
        }
        
        //----------------------私有<综合>方法---------------------

        private Vector2 __GetV2ByWorldPos(Vector3 vector3)
        {
            // Projects the world point to screen pixels with the main camera, and the Vector2
            // conversion drops the depth. That point is then converted to a local position in the
            // canvas RectTransform through the UI camera. Both the canvas and the UI camera come
            // from MainManager.Instance.Com, not this class's Com.
            Vector2 screenPos =  Camera.main.WorldToScreenPoint(vector3);
            Vector2 v2 = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(MainManager.Instance.Com.m_tranCanvas.transform as RectTransform, screenPos, MainManager.Instance.Com.UICamera, out v2);
            return v2;
        }
        
        private GameObject __ResourcesLoad ( string str , Vector3 pos , Quaternion rota, Transform parent )
        {
            // Resources.Load takes a path relative to a Resources folder, without extension, and
            // returns null when nothing is found.
            UnityEngine . Object obj = Resources . Load ( str ) ;
            if ( obj != null )
            {
                // The as cast yields null if the loaded asset is not a GameObject.
                return UnityEngine . Object . Instantiate ( obj , pos , rota , parent ) as UnityEngine . GameObject ;
            }
            LogMag . Log ( "MainManager __ResourcesLoad Resources load " + str + " is null" ) ;
            return null;
        }

        private Material __ResourcesLoadMaterial ( string str  )
        {
            UnityEngine . Object obj = Resources . Load ( str ) ;
            if ( obj != null )
            {
                // Instantiating gives the caller its own Material copy, so changes to it do not
                // alter the shared asset.
                return UnityEngine . Object . Instantiate ( obj ) as UnityEngine . Material ;
            }
            LogMag . Log ( "MainManager __ResourcesLoad Resources load " + str + " is null" ) ;
            return null;
        }
        
        private Texture __ResourcesLoadTexture ( string str  )
        {
            UnityEngine . Object obj = Resources . Load ( str ) ;
            if ( obj != null )
            {
                // Unlike the material loader, this returns the shared asset itself, so edits reach
                // every user of it. A non-texture asset gives null.
                return  obj as UnityEngine.Texture;
            }
            return null;
        }

        /// <summary>
        /// Returns the raw bytes of a TextAsset from Resources. A missing asset logs two errors and
        /// returns null.
        /// </summary>
        private byte [ ] __LoadDataConfig ( string path )
        {
            byte [ ] dataByte = null;

            // Resources.
            TextAsset content = Resources.Load<TextAsset>( path );
            if( content != null )
            {
                dataByte = content.bytes;
            }
            else
            {
                Debug.LogError( "Cannot find data config, path: " + path );
            }
            
            if( dataByte != null )
            {
                return dataByte;
            }

            
            Debug.LogError("Cannot find data in path: " + path);
            return null;
        }

        
        private void __DestroyObj ( GameObject obj )
        {
            if ( obj != null )
            {
                // Destroy takes effect at the end of the current frame. Setting obj to null
                // changes only this parameter; callers keep their reference, which Unity's ==
                // treats as null once the object is gone.
                UnityEngine . Object . Destroy ( obj );
                obj = null;
            }
        }

        private byte [ ] __Decode ( byte [ ] data_bytes )
        {
            // XOR with a four-byte key repeated across the data: byte i uses key byte i % 4, so
            // byte 5 uses key byte 1. Because XOR is its own inverse, this undoes __EncryptFile,
            // and running it twice restores the input. An empty array comes back unchanged.
            byte[] keys = Encoding.UTF8.GetBytes("lywx");
            for (int i = 0; i < data_bytes.Length; i++)
            {
                data_bytes[i] = (byte)(data_bytes[i] ^ keys[i % keys.Length]);
            }

            return data_bytes;
        }

        private void __EncryptFile ( string resFile )
        {

            {
                // Reads the whole file into memory, XORs it with the same key as __Decode, and
                // overwrites the file in place. A second call restores the original contents.
                byte[] buffer = File.ReadAllBytes(resFile);
                byte[] keys = Encoding.UTF8.GetBytes("lywx");
                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = (byte)(buffer[i] ^ keys[i % keys.Length]);
                }
                File.WriteAllBytes(resFile, buffer);
            }
        }
        
        /// <summary>
        /// Plain file-system directory for AssetBundles under persistent data, with one subfolder
        /// per platform. Any platform not listed, such as Linux or WebGL, gets null.
        /// </summary>
        private string __GetABReadPersistentPath ( )
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return Application.persistentDataPath + "/Android/";
                case RuntimePlatform.IPhonePlayer:
                    return Application.persistentDataPath + "/IOS/";
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return Application.persistentDataPath + "/OSX/";
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    return Application.persistentDataPath + "/Windows/";
                default:
                    break;
            }
            return null;
        }
        
        /// <summary>
        /// Returns exactly the same paths as __GetABReadPersistentPath.
        /// </summary>
        private string __GetWritePersistentABPath ( )
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return Application.persistentDataPath + "/Android/";
                case RuntimePlatform.IPhonePlayer:
                    return Application.persistentDataPath + "/IOS/";
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return Application.persistentDataPath + "/OSX/";
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    return Application.persistentDataPath + "/Windows/";
                default:
                    break;
            }
            return null;
        }
        

        private string __GetReadPersistentABPath ( )
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return "file://"+Application.persistentDataPath + "/Android/";
                case RuntimePlatform.IPhonePlayer:
                    return "file://" + Application.persistentDataPath + "/IOS/";
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return "file://" + Application.persistentDataPath + "/OSX/";
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    return  Application.persistentDataPath + "/Windows/";
                default:
                    break;
            }

            return null;
        }
        
        private string __GetReadStreamingABPath ( )
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return Application.streamingAssetsPath + "/Android/";
                case RuntimePlatform.IPhonePlayer:
                    return "file://" + Application.streamingAssetsPath + "/IOS/";
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return "file://" + Application.streamingAssetsPath + "/OSX/";
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    return  Application.streamingAssetsPath + "/Windows/";
                default:
                    break;
            }

            return null;
        }
        
        private string __GetReadStreamingBasePath ( )
        {
            switch (Application.platform)
            {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.IPhonePlayer:
                    return "file://" + Application.streamingAssetsPath + "/";
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.Android:
                    return  Application.streamingAssetsPath + "/";
                default:
                    break;
            }

            return null;
        }

        private void __SwitchObj(GameObject  obj , bool bo)
        {
	        // activeSelf reflects only this object's own flag, so SetActive is skipped when it
	        // already matches. A null object is ignored.
	        if(obj != null && obj.activeSelf != bo)
            {
                obj.SetActive ( bo ) ;
            }
        }
    }
}
