/*
 * Draws a preview of a rover from a 5 by 10 grid of parts, taken either from a saved string or
 * from a PartShortInfo array. Every build path ends in setPart. It skips empty and locked cells,
 * takes a sprite from a lazily made pool and picks the sprite whose id equals the part type, then
 * places it by row and column and rotates it. The first cabin also places and skins the hero;
 * later cabins are skipped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RC;
using RC2;

namespace RC2
{
    public class ViewOfRover : MonoBehaviour
    {
        [SerializeField]
        private tk2dSprite      pref;
        [SerializeField]
        private RC.Hero         hero;
        [SerializeField]
        private Vector3         offset = new Vector3( 0.1f, 0.1f, 0.1f );
        
        private Pool<tk2dSprite> allPartsIconsCache = null;
        private Pool<tk2dSprite> allPartsIcons
        {
            get
            {
                if ( allPartsIconsCache == null )
                {
                    allPartsIconsCache = new Pool<tk2dSprite>( pref, true );
                }
                return allPartsIconsCache;
            }
        }

        public void BuildView( string zoneString )
        {
            // Rows are separated by '#', cells within a row by '|', and each cell is
            // "type:rotation", such as "3:90"; 5 rows of 10 cells are read, and fewer throw.
            List<string> loadZone = new List<string>( zoneString.Split( '#' ) );
            BuildView( loadZone );
        }
        
        public void BuildView( List<string> loadZone )
        {
            allPartsIcons.Count = 0;
            bool cabinCreated = false;

            for ( int i = 0; i < 5; i++ )
            {
                string[] line = loadZone[ i ].Split( '|' );
                for ( int j = 0; j < 10; j++ )
                {
                    // string value = 3:2
                    // x_first - type, x_second - rotation
                    string[] temp = line[ j ].Split( ':' );
                    /// type
                    CoreDataShop.PartType type = ( CoreDataShop.PartType )System.Convert.ToInt32( temp[ 0 ] );
                    /// rotation
                    int rotation = ( int )( System.Convert.ToDouble( temp[1] ) ); // parsed as double because of the number formatting
                    setPart( i, j, type, rotation, ref cabinCreated );
                }
            }
        }
        
        public void BuildView( RC.CoreData.CarConstructor.PartShortInfo[ , ] rover )
        {
            allPartsIcons.Count = 0;
            bool cabinCreated = false;
            for ( int i = 0; i < 5; i++ )
            {
                for ( int j = 0; j < 10; j++ )
                {
                    RC.CoreData.CarConstructor.PartShortInfo temp = rover[ i, j ];
                    CoreDataShop.PartType type = temp.ObjectType;
                    int rotation = (int)temp.RotatePosition;
                    setPart( i, j, type, rotation, ref cabinCreated );
                }
            }
        }

        /// <summary>
        /// Same as the single-argument overload, but skins the hero from the given pack dictionary
        /// instead of CoreDataShop.ActiveEquipmentPack.
        /// </summary>
        public void BuildView( RC.CoreData.CarConstructor.PartShortInfo[ , ] rover, Dictionary< CoreDataShop.EquipmentPackType, int> skin )
        {
            allPartsIcons.Count = 0;
            bool cabinCreated = false;
            for ( int i = 0; i < 5; i++ )
            {
                for ( int j = 0; j < 10; j++ )
                {
                    RC.CoreData.CarConstructor.PartShortInfo temp = rover[ i, j ];
                    CoreDataShop.PartType type = temp.ObjectType;
                    int rotation = (int)temp.RotatePosition;
                    setPart( i, j, type, rotation, skin, ref cabinCreated );
                }
            }
        }
        
        private void setPart( int i, int j, CoreDataShop.PartType type, int rotation, ref bool cabinCreated )
        {
            setPart( i, j, type, rotation, CoreDataShop.ActiveEquipmentPack, ref cabinCreated );
        }

        private void setPart( int i, int j, CoreDataShop.PartType type, int rotation, Dictionary< CoreDataShop.EquipmentPackType, int> skin, ref bool cabinCreated )
        {
            // Skipped cells take no icon from the pool. cabinCreated is shared by reference across
            // one build, so only the first cabin is drawn.
            if ( type == CoreDataShop.PartType.None ||
                 type == CoreDataShop.PartType.Locked ||
                 ( type == CoreDataShop.PartType.cabin && cabinCreated ) )
                return;

            // Column sets x and row sets y; with the default offset 0.1, row 2 column 4 lands at
            // (0.4, 0.2, 0.1).
            Vector3 pos = new Vector3( j * offset.x, i * offset.y, offset.z );
            tk2dSprite icon = allPartsIcons.GetNew();

            // The part type's integer is used as the sprite id; an id the collection lacks hides
            // the icon, though it is still positioned below.
            setSprite( icon, (int)type );
            if( type == CoreDataShop.PartType.cabin )
            {
                // This method only turns the hero on; a build without a cabin leaves it as it was.
                hero.gameObject.SetActive( true );

                hero.SetCocpitSprite( icon );
                hero.UpdateSprite( skin, true );

                cabinCreated = true;

                // The cabin and hero sit half an offset further on each axis, giving (0.45, 0.25,
                // 0.15) for the cell above.
                pos += offset * 0.5f;
                hero.transform.localPosition = pos;
            }

            icon.transform.localPosition = pos;
            // Rotation is the cell's value in degrees about z.
            icon.transform.rotation      = Quaternion.Euler( new Vector3( 0f, 0f, rotation ) );
        }

        private void setSprite( tk2dSprite sprite, int spriteId )
        {
            if ( sprite.Collection.IsValidSpriteId( spriteId ) )
            {
                sprite.gameObject.SetActive(true);
                sprite.SetSprite( spriteId );
            }
            else
            {
                sprite.gameObject.SetActive(false);
            }
        }
    }
}
