/*
 * Static helpers for the UI and game code: placing two sprites or text meshes side by side,
 * fitting or trimming tk2d text to a width, and caching bools in PlayerPrefs. Other helpers fill
 * CoreData.CurrentLevel from saved level data, delay actions with coroutines, handle small array
 * and string jobs and do camera math. The layout calls all end in PositionObjectAndObject, and
 * both text fitters measure with GetEstimatedMeshBoundsForString, so widths are in the meshes'
 * local units. The class holds no state; GetInstance and GetBool cache through the caller's ref
 * field.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using RC;
using RC.Level;

namespace RC2
{
    public static class RC2Utill
    {
        /// <summary>
        /// Used as a multiplier in PositionObjectAndObject: 1 shifts the pair so it starts near the
        /// origin, 0 centers it, and -1 makes it end near the origin.
        /// </summary>
        public enum Anchor
        {
            Left = 1,
            Middle = 0,
            Rigth = -1
        }

        public delegate T RCGetter<out T>( );

        public delegate T1 RCAction<out T1, in T2>( T2 t );

        /// <summary>
        /// Looks the object up in the scene only while the caller's field is null, then stores it
        /// there so later calls skip FindObjectOfType.
        /// </summary>
        public static T GetInstance<T>( ref T _instance ) where T : MonoBehaviour
        {
            if ( _instance == null )
            {
                _instance = UnityEngine.Object.FindObjectOfType< T >( );
            }
            return _instance;
        }

        public static void PositionIconAndText( tk2dBaseSprite icon, tk2dTextMesh text, Anchor anchor = Anchor.Middle, float spaceBetween = 0.0f, 
            bool swap = false, bool resetY = true )
        {
            // With swap the text goes first and the icon second, and Middle is passed whatever
            // anchor was given.
            if ( swap )
                PositionObjectAndObject( text.transform, text.GetEstimatedMeshBoundsForString( text.text ).size.x,
                                 icon.transform, icon.GetBounds().size.x, Anchor.Middle, spaceBetween, resetY );
            else
                PositionObjectAndObject( icon.transform, icon.GetBounds().size.x,
                                 text.transform, text.GetEstimatedMeshBoundsForString( text.text ).size.x, anchor, spaceBetween, resetY );
        }

        public static void PositionTextAndText( tk2dTextMesh text1, tk2dTextMesh text2, Anchor anchor = Anchor.Middle, float spaceBetween = 0.0f, bool resetY = true )
        {
            PositionObjectAndObject( text1.transform, text1.GetEstimatedMeshBoundsForString( text1.text ).size.x,
                                     text2.transform, text2.GetEstimatedMeshBoundsForString( text2.text ).size.x, anchor, spaceBetween, resetY );
        }

        public static Vector3 GetRandomVector3( Vector3 from, Vector3 to )
        {
            return new Vector3( UnityEngine.Random.Range( from.x, to.x ), UnityEngine.Random.Range( from.y, to.y ), UnityEngine.Random.Range( from.z, to.z ) );
        }

        /// <summary>
        /// Returns the stored 1 or 0 so the caller can put it in the cache field that GetBool
        /// reads.
        /// </summary>
        public static int SetBool( string prefsPresets, bool value )
        {
            int iBool = ( value ? 1 : 0 );
            PlayerPrefs.SetInt( prefsPresets, iBool );
            return iBool;
        }

        /// <summary>
        /// A negative cache means not yet read. The first call loads the PlayerPrefs value (or
        /// defaultValue) into it, and later calls answer from the cache alone; cache -1 and a
        /// stored 1 give cache 1 and true.
        /// </summary>
        public static bool GetBool( string prefsPresets, int defaultValue, ref int cache )
        {
            if ( cache < 0 )
            {
                cache = PlayerPrefs.GetInt( prefsPresets, defaultValue );
                return cache > 0;
            }
            return cache > 0;
        }

        public static void PositionObjectAndObject( Transform obj1, float obj1Width, Transform obj2, float obj2Width, 
            Anchor anchor, float spaceBetween = 0.0f, bool resetY = true )
        {
            Vector3 posObj1 = obj1.localPosition;
            Vector3 posObj2 = obj2.localPosition;

            // Spacing keeps the gap between the two inner edges equal to spaceBetween. With widths
            // 2 and 4, space 1 and Middle, start is 0, obj1.x is -2.5 and obj2.x is 1.5, spanning
            // -3.5 to 3.5. With Left, start is 3, giving 0.5 and 4.5.
            float startPos = (int)anchor * ( obj1Width + obj2Width ) / 2.0f;
            posObj1.x = startPos - ( obj2Width + spaceBetween ) / 2.0f;
            posObj2.x = startPos + ( obj1Width + spaceBetween ) / 2.0f;

            if ( resetY )
            {
                posObj1.y = posObj2.y = 0.0f;
            }

            obj1.localPosition = posObj1;
            obj2.localPosition = posObj2;
        }

        public static LevelData SetCurrentLevelByMissionId( int missionId, RC.CoreDataShop.PartType[] excludeParts = null )
        {
            // CurrentLevel is replaced by a fresh LevelParam before it is filled, so the
            // assignments below write into the object already published.
            RC.Level.LevelParam currentLevel = new RC.Level.LevelParam();
            RC.CoreData.CurrentLevel = currentLevel;

            // An unknown mission gets a new LevelData entry, saved at once so the dictionary and
            // storage agree.
            if ( ! RC.CoreData.AllLevel.ContainsKey( missionId ) )
            {
                RC.CoreData.AllLevel.Add( missionId, new LevelData( missionId, true, true ) );
                RC.CoreDataSaver.SaveLevelByID( missionId );
            }

            LevelData  currentLevelData  = RC.CoreData.AllLevel[ missionId ];
            currentLevel.levelID  = missionId;

            currentLevel.recordMileage          = currentLevelData.RecordMileage;
            currentLevel.recordFlightTime       = currentLevelData.RecordFlightTime;
            currentLevel.purchased              = currentLevelData.Purchased;
            currentLevel.unlockedByUserLevel    = currentLevelData.UnlockedByUserLevel;
            currentLevel.userLevel              = currentLevelData.UserLevel;
            currentLevel.missionWasComplete     = currentLevelData.WasComplete;
            currentLevel.RecordTimePoint        = currentLevelData.RecordTimePoint;
            currentLevel.countOfTry             = currentLevelData.CountOfTry;

            currentLevel.totalRaceStarts        = currentLevelData.TotalRaceStarts;
            currentLevel.totalDeathsByGazoline  = currentLevelData.TotalDeathsByGazoline;
            currentLevel.totalDeathsByPilotDown = currentLevelData.TotalDeathsByPilotDown;
            currentLevel.totalPartsWereBrake    = currentLevelData.TotalPartsWereBrake;
            currentLevel.totalFinishLevelCount  = currentLevelData.TotalFinishLevelCount;
            currentLevel.totalCoinsCollected    = currentLevelData.TotalCoinsCollected;
            currentLevel.totalJerrycansCollected= currentLevelData.TotalJerrycansCollected;
            currentLevel.totalFlyTime           = currentLevelData.TotalFlyTime;
            currentLevel.totalDistanceTravelled = currentLevelData.TotalDistanceTravelled;
            currentLevel.totalDeliveredSkullFrame = currentLevelData.TotalDeliveredSkullFrame;

            currentLevel.ExcludeParts = excludeParts;

            return currentLevelData;
        }

        /// <summary>
        /// Runs the action after the delay as a coroutine on obj. WaitForSeconds counts scaled
        /// time, and if obj's GameObject is deactivated or its coroutines are stopped first, the
        /// action never runs.
        /// </summary>
        public static Coroutine WaitAndInvokeAction( MonoBehaviour obj, float seconds, Action actions )
        {
            return obj.StartCoroutine( waitAndInvokeAction_routine( seconds, actions ) );
        }

        private static IEnumerator waitAndInvokeAction_routine( float seconds, Action actions )
        {
            yield return new WaitForSeconds( seconds );
            actions( );
        }

        /// <summary>
        /// Writes the same element into every slot, one shared reference for class types, and
        /// returns the array so calls can be chained.
        /// </summary>
        public static T[] FillArray<T>( this T[] arr, T element )
        {
            for ( int i = 0; i < arr.Length; ++i )
            {
                arr[ i ] = element;
            }
            return arr;
        }

        public static string UnityEventToString( UnityEngine.Events.UnityEvent e )
        {
            // Covers only persistent listeners, giving text such as "Button.OnClick(),
            // Panel.Hide()".
            string[] temp = new string[ e.GetPersistentEventCount() ];
            for ( int i = 0; i < temp.Length; i++ )
            {
                string objName = e.GetPersistentTarget( i ).name;
                string methName = e.GetPersistentMethodName( i );
                temp[ i ] = objName + '.' + methName + "()";
            }
            return string.Join( ", ", temp );
        }

        public static void SetTextWithScaling( tk2dTextMesh textMesh, float width, string text, float maxScaleCoeff = 1.0f )
        {
            textMesh.text = text;
            textMesh.formatting = false;
            textMesh.scale = Vector3.one;

            float textWidth = textMesh.GetEstimatedMeshBoundsForString( text ).size.x * textMesh.scale.x;
            // Width 3 over text width 4 gives 0.75. Width 2 over text width 8 gives 0.25, below
            // 0.45, so word wrap turns on at width times PixelsPerMeter and the scale is held at
            // 0.45. Width 6 over text width 4 gives 1.5, cut to maxScaleCoeff.
            float textScaleCoeff = width / textWidth;

            if ( textScaleCoeff < 0.45f )
            {
                textMesh.formatting = true;
                textMesh.wordWrapWidth = ( int )( CameraConfig.PixelsPerMeter * width );

                textScaleCoeff = 0.45f;
            }
            textScaleCoeff = Mathf.Min( textScaleCoeff, maxScaleCoeff );
            textMesh.scale = new Vector3( textScaleCoeff, textScaleCoeff, 1.0f );
        }

        public static void SetTextWithScaling( ShadowTextMesh shadowTextMesh, float width, string text, float maxScaleCoeff = 1.0f )
        {
            shadowTextMesh.setText( text );
            tk2dTextMesh mainText = shadowTextMesh.MainMesh;
            tk2dTextMesh shadowText = shadowTextMesh.ShadowMesh;

            // Both meshes get the same formatting and scale so the shadow stays matched to the
            // main text; only the main mesh is measured.
            mainText.formatting = false;
            mainText.scale = Vector3.one;
            shadowText.formatting = false;
            shadowText.scale = Vector3.one;

            float textWidth = mainText.GetEstimatedMeshBoundsForString( text ).size.x;
            float textScaleCoeff = width / textWidth;

            if ( textScaleCoeff < 0.45f )
            {
                int wordWrapWidth = ( int )( CameraConfig.PixelsPerMeter * width );
                mainText.formatting = true;
                mainText.wordWrapWidth = wordWrapWidth;
                shadowText.formatting = true;
                shadowText.wordWrapWidth = wordWrapWidth;

                textScaleCoeff = 0.45f;
            }
            textScaleCoeff = Mathf.Min( textScaleCoeff, maxScaleCoeff );
            Vector3 scale = new Vector3( textScaleCoeff, textScaleCoeff, 1.0f );
            mainText.scale = scale;
            shadowText.scale = scale;
        }

        /// <summary>
        /// Shortens text so its width drops by about excessByUnit, then ends it with "...". On a
        /// negative excess, or a target width of zero or less, it logs an error and leaves the mesh
        /// untouched.
        /// </summary>
        public static void SetTextAndPastEllipsis( tk2dTextMesh textMesh, float excessByUnit, string text )
        {
            float textWidth = textMesh.GetEstimatedMeshBoundsForString( text ).size.x;
            float maxWidth = textWidth - excessByUnit;

            if ( excessByUnit < 0.0f || maxWidth <= 0.0f )
            {
                Debug.LogErrorFormat( "RC2Utill.SetTextAndPastEllipsis (12b3f9) : Error SetTextAndPastEllipsis (textMesh:{0}, excessByUnit:{1}, text:{2})",
                                      textMesh == null ? "null" : textMesh.ToString(), excessByUnit, text );
                return;
            }

            int newLength = text.Length;
            int step = text.Length / 2;
            string resText = text;

            // Binary search on length: the step halves each pass, and the search stops within 0.3
            // units or when the step reaches zero. With 20 characters 0.5 wide and excess 4
            // (target 6), it tries 10 chars (width 5), 15 (7.5), 13 (6.5), then 12 (6).
            while ( Mathf.Abs( textWidth - maxWidth ) > 0.3f && step > 0 )
            {
                if ( textWidth > maxWidth )
                {
                    newLength -= step;
                }
                else
                {
                    newLength += step;
                }
                step /= 2;
                resText = text.Substring( 0, newLength );
                textWidth = textMesh.GetEstimatedMeshBoundsForString( resText ).size.x;
            }

            // The last three kept characters become "...", so the 12-character result shows 9 plus
            // the dots. This also happens when excess is 0 and the loop never ran.
            if ( newLength > 3 )
            {
                resText = text.Substring( 0, newLength - 3 ) + "...";
            }

            textMesh.text = resText;
        }

        public static string DebugList< T >( this List< T > objs )
        {
            return string.Empty;
        }

        public static string DebugArray< T >( this T[] objs )
        {
            return string.Empty;
        }

        /// <summary>
        /// Appends to sb when given, else to a new builder; an empty array adds nothing, and [1, 2,
        /// 3] with ", " gives "1, 2, 3".
        /// </summary>
        public static StringBuilder Join< T >( T[] objs, string separator, StringBuilder sb = null )
        {
            if ( sb == null )
                sb = new StringBuilder( );

            if ( objs.Length == 0 ) return sb;

            for ( int i = 0; i < objs.Length - 1; i++ )
            {
                sb.Append( objs[ i ].ToString( ) ).Append( separator );
            }
            sb.Append( objs[ objs.Length - 1 ].ToString( ) );

            return sb;
        }

        public static T CopyToSameParent< T >( T original ) where T : MonoBehaviour
        {
            T copy = UnityEngine.Object.Instantiate( original );
            copy.transform.parent = original.transform.parent;
            copy.transform.localPosition = original.transform.localPosition;
            return copy;
        }

        public static Texture2D ConvertRenderTextureToTexture2D( RenderTexture texture )
        {
            RenderTexture.active = texture;
            // Size comes from CameraConfig's screen size, not the texture's. ReadPixels reads from
            // RenderTexture.active, which is set above and cleared afterwards.
            Texture2D tmp = new Texture2D( ( int )CameraConfig.ScreenWidth, ( int )CameraConfig.ScreenHeight, TextureFormat.RGB24, false );
            tmp.ReadPixels( new Rect( 0f, 0f, CameraConfig.ScreenWidth, CameraConfig.ScreenHeight ), 0, 0 );
            tmp.Apply( );
            RenderTexture.active = null;
            return tmp;
        }

        public static float RemapValue( float value, float low1, float high1, float low2, float high2 )
        {
            // Linear map, not clamped: 5 from 0..10 to 100..200 gives 150, and 15 gives 250. Equal
            // low1 and high1 log an error and return NaN.
            if ( Math.Abs( high1 - low1 ) > Mathf.Epsilon )
            {
                return low2 + ( value - low1 ) * ( high2 - low2 ) / ( high1 - low1 );
            }
            else
            {
                Debug.LogError( "Error in remapping value! High1 must not be equal Low1 value!" );
                return float.NaN;
            }
        }

        /// <summary>
        /// Builds an OpenGL-style orthographic projection centered on the camera, showing
        /// widthPerUnit by heightPerUnit world units; width 10 gives an x scale of 0.2, so x of ±5
        /// lands on ±1.
        /// </summary>
        public static void SetOrthoMatrix( Camera camera, float widthPerUnit, float heightPerUnit )
        {
            var vf = camera.farClipPlane;
            var vn = camera.nearClipPlane;
            var hor = 2.0f / widthPerUnit;
            var ver = 2.0f / heightPerUnit;
            // These depth terms send view z of -near to -1 and -far to 1.
            var dist = -2.0f / ( vf - vn );
            var dolly = -( vf + vn ) / ( vf - vn );
            var mat = new Matrix4x4( );
            // (Row!, Col)
            mat[ 0, 0 ] = hor;  mat[ 0, 1 ] = 0;    mat[ 0, 2 ] = 0;       mat[ 0, 3 ] = 0;
            mat[ 1, 0 ] = 0;    mat[ 1, 1 ] = ver;  mat[ 1, 2 ] = 0;       mat[ 1, 3 ] = 0;
            mat[ 2, 0 ] = 0;    mat[ 2, 1 ] = 0;    mat[ 2, 2 ] = dist;    mat[ 2, 3 ] = dolly;
            mat[ 3, 0 ] = 0;    mat[ 3, 1 ] = 0;    mat[ 3, 2 ] = 0;       mat[ 3, 3 ] = 1;
            camera.projectionMatrix = mat;
        }
    }
}
