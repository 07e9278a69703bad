/*
 * Geometry, screen-mapping, parsing and number-formatting helpers that work from a MainMono given
 * through SetCom. Init must run after SetCom, because it reads the CanvasScaler on
 * Com.m_tranCanvas to compute PanelReferenceResolution. Each public method forwards to a private
 * double-underscore method that does the work. The XZ segment intersection reuses the XY solver by
 * swapping y and z on the way in and out, and random circle points come from one seeded generator
 * held by the instance.
 */
using System ;
using System . Collections ;
using System . Collections . Generic ;
using System . Text ;
using UnityEngine ;

namespace IXRALIX
{
    public class MathHandle
    {
        private MainMono Com ;
        private UnityEngine . UI . CanvasScaler canvasScaler ;

        /// <summary>
        /// Panel size in canvas units: the height is the scaler's reference height and the width is
        /// scaled by the screen aspect. Only Init writes it, so it stays zero until then and does
        /// not follow later screen resizes.
        /// </summary>
        public Vector2 PanelReferenceResolution ;

        public  void Init ( )
        {
            __Init ( ) ;
        }

        public  void RemoveAtAll ( )
        {
            __RemoveAtAll ( ) ;
        }

        public  void SetCom ( MainMono com )
        {
            Com = com ;
        }

        public Vector3 GetIntersectionXZ ( Vector3 lineAStart , Vector3 lineAEnd , Vector3 lineBStart , Vector3 lineBEnd )
        {
            // Swapping turns the XZ plane into XY for the shared solver, and swapping back moves
            // the solver's zero z into y. A crossing at (x, z) therefore comes back as (x, 0, z),
            // whatever heights the inputs had.
            return   __SwitchYZ ( __GetIntersection ( __SwitchYZ ( lineAStart ) , __SwitchYZ ( lineAEnd ) , __SwitchYZ ( lineBStart ) , __SwitchYZ ( lineBEnd ) ) ) ;
        }
        public Vector3 GetIntersectionXY ( Vector3 lineAStart , Vector3 lineAEnd , Vector3 lineBStart , Vector3 lineBEnd )
        {
            return __GetIntersection ( lineAStart , lineAEnd , lineBStart , lineBEnd ) ;
        }
        
        public Vector3 RotaFormCenterXY ( float angle , Vector3 v3 )
        { 
            return __RotaFormCenterXY ( angle , v3 ) ;
        }

        public Vector3 RotaFormCenterXZ ( float angle , Vector3 v3 )
        {
            return __RotaFormCenterXZ ( angle , v3 ) ;
        }
        
        public Vector2 RotaFormCenterXY ( float angle , Vector2 v2 )
        {
            return __RotaFormCenterXY ( angle , v2 ) ;
        }
        
        public Vector3 Pos3D2Panel ( Vector3 pos3d )
        {
            return new Vector3 ( __Pos3D2Panel ( pos3d ).x , __Pos3D2Panel ( pos3d ).y ,0 )   ;
        }

        public int Str2Int ( string str )
        {
            return __Str2Int ( str );
        }

        public float Str2Float ( string str )
        {
            return __Str2Float ( str );
        }
        public bool IsInSidePloy ( List < Vector2 > points , Vector2 chkP )
        {
            return __IsInSidePloy ( points , chkP );
        }
        public Vector3 GetCirclePoint ( Vector3 pos , float radius )
        {
            return __GetCirclePoint ( pos , radius ) ;
        }

        public string CoinToString ( long coin )
        {
            return __CoinToString ( coin ) ;
        }
        

        #region 私有方法

        // 初始化
        private void __Init ( )
        {
            // Throws if SetCom has not run or the canvas has no CanvasScaler. Example: reference
            // height 1920 on a 1080x2400 screen gives a ratio of 0.8 and a panel size of 864x1920.
            canvasScaler = Com.m_tranCanvas . GetComponent < UnityEngine . UI . CanvasScaler > ( ) ;
            float sceenRatio = canvasScaler.referenceResolution.y / Screen.height;
           PanelReferenceResolution = new Vector2 ( sceenRatio * Screen.width, canvasScaler.referenceResolution.y  );
        }

        // 释放
        private void __RemoveAtAll ( )
        {
        }
       
        private Vector3 __SwitchYZ ( Vector3 v3 )
        {
            return new Vector3 ( v3.x , v3.z , v3.y ) ;
        }

        /// <summary>
        /// Picks a random angle in [0, 2π) and places the point at that angle on a circle in the XZ
        /// plane around pos, keeping pos.y. For example, radius 2 at angle 0 gives pos + (2, 0, 0).
        /// </summary>
        private Vector3 __GetCirclePoint (Vector3 pos , float radius)
        {
            var rad = ( float ) __GetRandomValue ( 0 , Mathf.PI * 2 );
            var x = radius*Mathf.Cos(rad);
            var z = radius*Mathf.Sin(rad);
            return new Vector3 ( x , 0 , z ) + pos ;
        }

        /// <summary>
        /// With a fixed seed, every new MathHandle produces the same random sequence, so circle
        /// points repeat from run to run.
        /// </summary>
        private System . Random random = new System . Random ( 1000 );
        private double __GetRandomValue ( double min , double max )
        {
            return random . NextDouble ( ) * ( max - min ) + min;
        }

        /// <summary>
        /// 求两条线段 AB，CD的交点
        /// </summary>
        private Vector3 __GetIntersection ( Vector3 lineAStart , Vector3 lineAEnd , Vector3 lineBStart , Vector3 lineBEnd )
        {
            // Each segment is treated as the line y = k*x + s, with a vertical segment handled by
            // fixing x. The crossing is kept only if it lies within both segments, and only x and
            // y of the inputs are read. Example: A (0,0)-(2,2) and B (0,2)-(2,0) give k1 = 1, s1 =
            // 0, k2 = -1, s2 = 2, so x = (0 - 2) / (-1 - 1) = 1 and y = 2 - 1 = 1, and the result
            // is (1, 1, 0).
            float ax = lineAStart . x;
            float ay = lineAStart . y;
            float bx = lineAEnd . x;
            float by = lineAEnd . y;
            float cx =  lineBStart . x;
            float cy = lineBStart . y;
            float dx = lineBEnd . x;
            float dy = lineBEnd . y;
            // When both segments are vertical, or both horizontal, the result is zero before any
            // slope is computed.
            if ( ax == bx && cx == dx && ax == cx )
            {
                return Vector2 . zero ;
            }
            if ( ay == by && cy == dy && ay == cy )
            {
                return Vector2 . zero ;
            }
            if ( ax == bx && cx == dx )
            {
                return Vector2 . zero ;
            }
            if ( ay == by && cy == dy )
            {
                return Vector2 . zero ;
            }
            float x;
            float y;
            // If A is vertical, its x is the answer and y comes from B's line. Example: A
            // (1,0)-(1,4) with B (0,0)-(2,2) gives k1 = 1 and s1 = 0, so the point is (1, 1).
            if ( ax == bx )
            {
                float k1 = ( dy - cy ) / ( dx - cx );
                float s1 = ( -k1 * cx ) + cy;
                x = ax ;
                y = s1 + k1 * ax;
            }
            else if ( cx == dx )
            {
                float k2 = ( by - ay ) / ( bx - ax );
                float s2 = ( -k2 * ax ) + ay;
                x = cx ;
                y = s2 + k2 * cx;
            }
            else
            {
                float k1 = ( by - ay ) / ( bx - ax );
                float s1 = ( -k1 * ax ) + ay;
                float k2 = ( dy - cy ) / ( dx - cx );
                float s2 = ( -k2 * cx ) + cy;
                x =  ( s1 - s2 ) / ( k2 - k1 );
                y  = s2 + k2 * x;
            }
            // The solved point lies on both infinite lines, so checking each segment's x and y
            // range is enough to place it on both segments. Any other point returns zero.
            if ( this . IsInsideLine ( lineAStart , lineAEnd , x , y ) && IsInsideLine ( lineBStart , lineBEnd , x , y ) )
            {
                return new Vector3 ( x , y ,0) ;

            }
            return Vector2 . zero ;
        }
        
        /// <summary>
        /// Inclusive range test that works whichever end of the segment is larger, so endpoints
        /// count as inside.
        /// </summary>
        private bool IsInsideLine ( Vector3 start , Vector3 end , float x , float y )
        {
            return ( x >= start . x && x <= end . x || x >= end . x && x <= start . x ) && ( y >= start . y && y <= end . y || y >= end . y && y <= start . y );       // 需要判断是否在两线段范围//
        }

        

        /// <summary>
        /// Rotates counterclockwise about the origin by angle degrees. For example, 90 degrees
        /// turns (1, 0) into about (0, 1). The Vector2 result widens to a Vector3 with z set to 0.
        /// </summary>
        private Vector3 __RotaFormCenter ( float angle , Vector2 v2 )
        {
            float rad = angle * Mathf.Deg2Rad ;
            float x = Mathf.Cos ( rad ) * v2.x - Mathf.Sin ( rad ) * v2.y ;
            float y = Mathf.Cos ( rad ) * v2.y + Mathf.Sin ( rad ) * v2.x ;
            return new Vector2 ( x , y ) ;
        }                           

        private Vector3 __RotaFormCenterXY ( float angle , Vector3 v3 )
        {
            Vector2 tempV2 = __RotaFormCenter ( angle , new Vector2 ( v3.x , v3.y ) );
            return new Vector3 ( tempV2.x , tempV2.y , v3.z ) ;
        }
        
        /// <summary>
        /// x plays the 2D x and z plays the 2D y, while y is left untouched. For example, 90
        /// degrees takes (1, 5, 0) to about (0, 5, 1).
        /// </summary>
        private Vector3 __RotaFormCenterXZ ( float angle , Vector3 v3 )
        {
            Vector2 tempV2 = __RotaFormCenter ( angle , new Vector2 ( v3.x , v3.z ) );
            return new Vector3 ( tempV2.x , v3.y , tempV2.y ) ;
        }
        
        private Vector2 __RotaFormCenterXY ( float angle , Vector2 _v2 )
        {
            Vector2 tempV2 = __RotaFormCenter ( angle , new Vector2 ( _v2.x , _v2.y ) );
            return new Vector3 ( tempV2.x , tempV2.y ) ;
        }

        /// <summary>
        /// The main camera's viewport centre maps to (0, 0). Points are scaled by a fixed reference
        /// height and a width derived from the screen aspect, not by the CanvasScaler read in Init.
        /// Example: viewport (0.75, 0.5) gives x = 0.25 * ReferenceSizeX and y = 0.
        /// </summary>
        private Vector2 __Pos3D2Panel ( Vector3 pos3d )
        {

            Vector3 viewportPos = Camera . main . WorldToViewportPoint ( pos3d ) ;
            var ReferenceSizeY = 2248f;   //参考分辨率
            var ReferenceSizeX = ReferenceSizeY / Screen.height * Screen.width;     //参考分辨率
            var x = ( viewportPos.x - 0.5f ) * ReferenceSizeX;
            var y = ( viewportPos.y - 0.5f ) * ReferenceSizeY;
            return new Vector2 ( x , y );
        }

        /// <summary>
        /// On failure TryParse leaves 0 in temp, so null, empty, non-numeric or out-of-range text
        /// all yield 0.
        /// </summary>
        private int __Str2Int ( string str )
        {
            int temp = 0;
            int.TryParse ( str , out temp );
            return temp ;
        }

        private float __Str2Float ( string str )
        {
            // float.TryParse reads the current culture's number format, and any failure yields 0.
            float temp = 0;
            float.TryParse ( str , out temp );
            return temp ;
        }

        /// <summary>
        /// Values below one million, including negatives, print in full. Larger values are divided
        /// by the power of ten that starts their range and shown with three decimals plus a suffix.
        /// For example, 1,234,567 becomes 1.234567 and prints as "1.235M".
        /// </summary>
        private string __CoinToString ( long coin )
        {
            string str = "";

            if ( coin < Math . Pow ( 10 , 6 ) )
            {
                str = coin . ToString ( ) ;
            }
            else if ( coin >= Math . Pow ( 10 , 6 ) && coin < Math . Pow ( 10 , 9 ) )
            {
                str = ( coin / Math . Pow ( 10 , 6 ) ) . ToString ( "0.000" ) + "M" ;
            }
            else if ( coin >= Math . Pow ( 10 , 9 ) && coin < Math . Pow ( 10 , 12 ) )
            {
                str = ( coin / Math . Pow ( 10 , 9 ) ) . ToString ( "0.000" ) + "B" ;
            }
            else if ( coin >= Math . Pow ( 10 , 12 ) && coin < Math . Pow ( 10 , 15 ) )
            {
                str = ( coin / Math . Pow ( 10 , 12 ) ) . ToString ( "0.000" ) + "T" ;
            }
            else if ( coin >= Math . Pow ( 10 , 15 ) && coin < Math . Pow ( 10 , 18 ) )
            {
                str = ( coin / Math . Pow ( 10 , 15 ) ) . ToString ( "0.000" ) + "aa" ;
            }
            else if ( coin >= Math . Pow ( 10 , 18 ) && coin < Math . Pow ( 10 , 21 ) )
            {
                str = ( coin / Math . Pow ( 10 , 18 ) ) . ToString ( "0.000" ) + "bb" ;
            }
            else if ( coin >= Math . Pow ( 10 , 21 ) && coin < Math . Pow ( 10 , 24 ) )
            {
                str = ( coin / Math . Pow ( 10 , 21 ) ) . ToString ( "0.000" ) + "cc" ;
            }
            else if ( coin >= Math . Pow ( 10 , 24 ) && coin < Math . Pow ( 10 , 27 ) )
            {
                str = ( coin / Math . Pow ( 10 , 24 ) ) . ToString ( "0.000" ) + "dd" ;
            }
            else if ( coin >= Math . Pow ( 10 , 27 ) && coin < Math . Pow ( 10 , 30 ) )
            {
                str = ( coin / Math . Pow ( 10 , 27 ) ) . ToString ( "0.000" ) + "ee" ;
            }
            else
            {
                str = "无限大" ;
            }

            return str ;
        }
        #region 私有方法
        /// 多边形内部点判断
        private bool __IsInSidePloy ( List < Vector2 > points , Vector2 chkP )
        {
            // Even-odd ray test: each edge that straddles the horizontal line through chkP and
            // crosses it left of chkP flips inside. The half-open y test stops a vertex on that
            // line from being counted twice and keeps the divisor nonzero. Example: for the square
            // (0,0),(2,0),(2,2),(0,2) and chkP (1,1), only the left edge crosses, at x = 0 < 1, so
            // the result is true. An empty list returns false.
            bool inside = false;
            int i , j;
            // j starts at the last vertex and then trails i, so the closing edge from the last
            // vertex to the first is tested.
            for ( i = 0 , j = points . Count - 1; i < points . Count; j = i++ )
            {
                if ( ( ( points [ i ] . y < chkP . y ) && ( points [ j ] . y >= chkP . y ) ) || ( ( points [ j ] . y < chkP . y ) && ( points [ i ] . y >= chkP . y ) ) )
                {
                    if ( points [ i ] . x <= chkP . x || points [ j ] . x <= chkP . x )
                    {
                        if ( points [ i ] . x + ( chkP . y - points [ i ] . y ) / ( points [ j ] . y - points [ i ] . y ) * ( points [ j ] . x - points [ i ] . x ) < chkP . x )
                        {
                            inside = ! inside ;
                        }
                    }
                }
            }
            return inside;
        }
    #endregion

        #endregion
    }
}
