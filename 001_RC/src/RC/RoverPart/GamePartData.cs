using System;
using System.Collections.Generic;
using RC.Currency;
using RC.DataItem;
using RC.DataItem.Purchase;
using UnityEngine;

namespace RC.RoverPart
{
    /// <summary>
    /// The parts the player owns: copies per part type ("Part_&lt;type&gt;"), upgrades done per part
    /// type ("PropPart_&lt;type&gt;", 0 = not upgraded) and the "not viewed yet" flags
    /// ("IsPartViewed_&lt;type&gt;"). CoreDataLoader fills the tables; this class changes them and
    /// saves through CoreDataSaver. A part's level is its upgrades + 1, its top level the number of
    /// its upgrade prices + 1.
    /// </summary>
    public static class GamePartData
    {
        /// <summary>Copies owned per part type.</summary>
        public static Dictionary<CoreDataShop.PartType, int> UserParts = new Dictionary<CoreDataShop.PartType, int>();
        /// <summary>Upgrades done per part type.</summary>
        public static Dictionary<CoreDataShop.PartType, int> PartsLevels = new Dictionary<CoreDataShop.PartType, int>();
        /// <summary>True while the part was not viewed in the shop yet.</summary>
        public static Dictionary<CoreDataShop.PartType, bool> NewParts = new Dictionary<CoreDataShop.PartType, bool>();
        /// <summary>The part types of the scene's rover parts, by category (filled by PartManager).</summary>
        public static Dictionary<CoreDataShop.PartCategory, List<CoreDataShop.PartType>> AllParts = new Dictionary<CoreDataShop.PartCategory, List<CoreDataShop.PartType>>();

        /// <summary>Raised with the part type whenever the count of a part changes.</summary>
        public static Action<CoreDataShop.PartType> UserPartsChanged = ( CoreDataShop.PartType partType ) => { };
        /// <summary>Raised whenever a part was upgraded.</summary>
        public static Action UserPartsUpgraded = () => { };
        /// <summary>Raised by CoreDataLoader once the owned parts are loaded.</summary>
        public static Action UserPartsWasLoaded = () => { };

        public static int GetCountOfPart( CoreDataShop.PartType partType )
        {
            int count;
            return UserParts.TryGetValue( partType, out count ) ? count : 0;
        }

        public static int GetPartLevel( CoreDataShop.PartType partType )
        {
            int upgrades;
            return ( PartsLevels.TryGetValue( partType, out upgrades ) ? upgrades : 0 ) + 1;
        }

        public static int GetPartLevel( int partType )
        {
            return GetPartLevel( (CoreDataShop.PartType)partType );
        }

        public static int GetPartMaxLvlUpdate( CoreDataShop.PartType partType )
        {
            PartData partData;
            return ( CoreDataShop.AllParts.TryGetValue( partType, out partData ) ? partData.CountOfUpgrades : 0 ) + 1;
        }

        public static int GetPartMaxLvlUpdate( int partType )
        {
            return GetPartMaxLvlUpdate( (CoreDataShop.PartType)partType );
        }

        /// <summary>
        /// The price of the part's next upgrade, as a new item (callers may change it, e.g. for a
        /// discount); 0 coins when there is no further upgrade.
        /// </summary>
        public static CurrencyItem CostOfUpgrade( int partType )
        {
            CoreDataShop.PartType type = (CoreDataShop.PartType)partType;
            PartData partData;
            if ( CoreDataShop.AllParts.TryGetValue( type, out partData ) && partData.UpgradeCurrencyPrices != null )
            {
                int upgrades = GetPartLevel( type ) - 1;
                if ( upgrades < partData.UpgradeCurrencyPrices.Count && partData.UpgradeCurrencyPrices[ upgrades ] != null )
                {
                    CurrencyItem price = partData.UpgradeCurrencyPrices[ upgrades ];
                    return new CurrencyItem( price.Money, price.CurrencyType );
                }
            }
            return new CurrencyItem( 0, CurrencyType.COINS );
        }

        /// <summary>
        /// One more upgrade of the part (paid by the caller), up to its top level; gives the
        /// upgrade's XP. The caller saves it (CoreDataSaver.SaveProperty).
        /// </summary>
        public static void UpgradePart( CoreDataShop.PartType partType )
        {
            int upgrades = GetPartLevel( partType ) - 1;
            if ( upgrades >= GetPartMaxLvlUpdate( partType ) - 1 )
                return;

            PartsLevels[ partType ] = upgrades + 1;

            if ( CoreDataShop.AllParts.ContainsKey( partType ) )
            {
                ExperienceManager.AddExperience( new ExperienceItem( CoreDataShop.AllParts[ partType ].GetExperienceByUpgradePart( upgrades ) ), partType.ToString() );
            }

            UserPartsUpgraded();
        }

        /// <summary>One more copy of the part: saved, its XP given, UserPartsChanged raised.</summary>
        public static void AddNewPart( CoreDataShop.PartType partType )
        {
            int count = GetCountOfPart( partType );
            UserParts[ partType ] = count + 1;
            if ( !NewParts.ContainsKey( partType ) )
                NewParts.Add( partType, true );
            if ( !PartsLevels.ContainsKey( partType ) )
                PartsLevels.Add( partType, 0 );

            CoreDataSaver.SavePart( partType, count + 1 );

            if ( CoreDataShop.AllParts.ContainsKey( partType ) )
            {
                ExperienceManager.AddExperience( new ExperienceItem( CoreDataShop.AllParts[ partType ].GetExperienceByAddPart( count ) ), partType.ToString() );
            }

            UserPartsChanged( partType );
        }

        /// <summary>
        /// Gives a starter pack (its parts, upgraded to the top level for the "UP" packs, and its
        /// equipment) and records it under its product id, the key CoreDataLoader looks for to give
        /// the pack again.
        /// </summary>
        public static void ProvideStarterPack( CoreDataShop.PurchaseType purchaseType, bool upgraded = false )
        {
            PurchaseInfo info;
            if ( CoreDataShop.Purchases.TryGetValue( purchaseType, out info ) )
            {
                InApplicationPurchaseInfo inApp = info as InApplicationPurchaseInfo;
                if ( inApp != null )
                {
                    PlayerPrefs.SetInt( inApp.ProductID, 1 );
                }
            }

            ProvidePartsPack( CoreDataShop.PartsForStarterPack, CoreDataShop.EquipmentsForStarterPack, upgraded );
        }

        /// <summary>Gives a pack, then opens the splash that shows it.</summary>
        public static void ProvidePartsPack( SplashController.SplashNames splashName, List<CoreDataShop.PartType> parts, List<int> equipments, bool upgraded = false )
        {
            ProvidePartsPack( parts, equipments, upgraded );

            if ( SplashController.Instance != null )
            {
                SplashBase splash = SplashController.Instance.GetSplash( splashName );
                if ( splash != null )
                    splash.OpenSplash();
            }
        }

        /// <summary>
        /// Gives a pack: the player ends up owning at least as many copies of each part as the
        /// pack lists (a pack is owned once, so giving it again adds nothing), every piece of its
        /// equipment, and, when upgraded, its parts at their top level.
        /// </summary>
        public static void ProvidePartsPack( List<CoreDataShop.PartType> parts, List<int> equipments, bool upgraded )
        {
            Dictionary<CoreDataShop.PartType, int> packCounts = new Dictionary<CoreDataShop.PartType, int>();
            foreach ( CoreDataShop.PartType part in parts )
            {
                int count;
                packCounts.TryGetValue( part, out count );
                packCounts[ part ] = count + 1;
            }

            foreach ( KeyValuePair<CoreDataShop.PartType, int> pack in packCounts )
            {
                while ( GetCountOfPart( pack.Key ) < pack.Value )
                {
                    AddNewPart( pack.Key );
                }

                if ( upgraded )
                {
                    int topUpgrades = GetPartMaxLvlUpdate( pack.Key ) - 1;
                    if ( GetPartLevel( pack.Key ) - 1 < topUpgrades )
                    {
                        PartsLevels[ pack.Key ] = topUpgrades;
                        CoreDataSaver.SaveProperty( pack.Key );
                        UserPartsUpgraded();
                    }
                }
            }

            foreach ( int equipmentID in equipments )
            {
                CoreDataShop.PurchaseEquipment( equipmentID );
            }

            PlayerPrefs.Save();
        }
    }
}
