/*
 * Copies a render texture held by MainMono into a new RGB24 Texture2D, writes its PNG-encoded
 * bytes under the persistent data path, and returns the texture. SetCom must run before either
 * save method.
 */
using UnityEngine;
using System.IO;

namespace IXRALIX
{
    public class PictureHandle
    {
        private MainMono Com;

        public Texture2D  SavePictrue ( int  index)
        {
            return __SavePictrue ( index ) ;
        }
        
        public Texture2D  SaveWinPictrue ( )
        {
            return __SaveWinPictrue ( ) ;
        }

        public void RemoveAtAll ( )
        {
            __RemoveAtAll ( ) ;
        }

        public  void SetCom ( MainMono com )
        {
            Com = com ;
        }

        #region 私有方法

        /// <summary>
        /// Making rt the active render texture lets ReadPixels copy from it, and Apply uploads the
        /// pixels. Each index has its own file, and a later call with the same index overwrites it.
        /// </summary>
        private Texture2D  __SavePictrue ( int index )
        {
            RenderTexture rt = Com . m_renGet ;
            RenderTexture . active = rt ;
            Texture2D tex = new Texture2D ( rt.width , rt.height , TextureFormat.RGB24 , false );     //最后一个参数代表是否用mipMap
            tex . ReadPixels ( new UnityEngine . Rect ( 0 , 0 , rt . width , rt . height ) , 0 , 0 );
            tex . Apply ( );

            byte[] bytes = tex.EncodeToPNG();       // 转换为二进制数组
            string path = Application . persistentDataPath + "/House" + index + ".jpg";
            File . WriteAllBytes ( path , bytes );
            Debug . Log ( string . Format ( "截屏了一张照片: {0}" , path ) );

            return tex ;
        }

        /// <summary>
        /// Same capture taken from m_renWin and always written to the single Win.jpg file, with no
        /// log line.
        /// </summary>
        private Texture2D __SaveWinPictrue ( )
        {
            RenderTexture rt = Com . m_renWin ;
            RenderTexture . active = rt ;
            Texture2D tex = new Texture2D ( rt.width , rt.height , TextureFormat.RGB24 , false );     //最后一个参数代表是否用mipMap
            tex . ReadPixels ( new UnityEngine . Rect ( 0 , 0 , rt . width , rt . height ) , 0 , 0 );
            tex . Apply ( );

            byte[] bytes = tex . EncodeToPNG ( ) ;       // 转换为二进制数组
            string path = Application . persistentDataPath + "/Win.jpg";
            File . WriteAllBytes ( path , bytes );
            return tex;
        }

        private void __RemoveAtAll ( )
        {
          
        }
        #endregion
    }
}
