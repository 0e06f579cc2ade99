/*
 * Detects edits to a PlayerPrefs entry by storing an int hash of its data under a second, derived
 * key and comparing the two on load. WriteCheckData records the hash after a save, and CheckData
 * recomputes it from the same line name and data. Both the hash and the derived key include
 * CoreDataSync.service_DeviceID, so the same data under another device ID gives different values.
 * The comparison runs only when the "ExtVer" and "GameName" prefs mark protection as on, and
 * CheckData itself writes those prefs.
 */
using RC.Crypt;
using RC.UI;
using UnityEngine;

namespace RC {
    public class CoreDataProtection {
        /// <summary>
        /// Changing this key changes every derived key name, so previously stored hashes are no
        /// longer found and existing data fails the check.
        /// </summary>
        private static readonly ulong DEFAULT_XOR_KEY = 0xDEADBDDF;
        /// <summary>
        /// Lower bound of the accepted "ExtVer" range. The upper bound is the literal 130003, which
        /// checkData also writes.
        /// </summary>
        private static readonly int MIN_EXT_VERSION = 120200;
        private static readonly string PROTECTION_NAME = "RoverCraft";

        /// <summary>
        /// Passes on checkData's result unchanged. A pass is logged only in debug mode, while a
        /// failure is always logged as an error.
        /// </summary>
        public static bool CheckData( string prefsLineName, string data ) {
            var status = checkData( prefsLineName, data );

            if( status ) {
                if( SplashDevMenu.isLogDebugInfo ) {
                    Debug.Log( "CoreDataProtection.CheckData : StartProtection status: " + status );
                }
            }
            else {
                Debug.LogError( "CoreDataProtection.CheckData : StartProtection status: " + status );
            }

            return status;
        }

        public static void WriteCheckData( string prefsLineName, string data ) {
            writeCheckData( prefsLineName, data );
        }

        public static int CalculateHash( string prefsLineName, string data ) {
            return calculateHash( prefsLineName, data );
        }

        private static bool checkData( string prefsLineName, string data ) {
            var status = false;

            if( checkExternalProtectionEnable() ) {
                status = checkIntegrityOfSave( prefsLineName, data );

                if( !status ) {
                    if( SplashDevMenu.isLogDebugInfo ) {
                        Debug.Log( "CoreDataProtection.checkData : startProtection start ClearSyncData" );
                    }
                }
            }
            else {
                if( SplashDevMenu.isLogDebugInfo ) {
                    Debug.Log( "CoreDataProtection.checkData : startProtection protection disable in current version" );
                }

                // With protection off, the data is accepted without comparing any hash.
                status = true;
            }

            // These prefs are written on every call, pass or fail, so the next call sees 130003
            // and a non-empty name and turns the check on.
            PlayerPrefs.SetInt( "ExtVer", 130003 );
            PlayerPrefs.SetString( "GameName", PROTECTION_NAME );
            return status;
        }

        private static void writeCheckData( string prefsLineName, string data ) {
            if( SplashDevMenu.isLogDebugInfo ) {
                Debug.Log( "CoreDataProtection.writeCheckData : CoreDataProtection.writeCheckData" );
            }

            var calculatedHash = calculateHash( prefsLineName, data );
            var prefsName = generatePrefsName( prefsLineName );
            PlayerPrefs.SetInt( prefsName, calculatedHash );
        }

        private static bool checkExternalProtectionEnable() {
            var intSetting = PlayerPrefs.GetInt( "ExtVer", 0 );
            var strSetting = PlayerPrefs.GetString( "GameName", string.Empty );

            // Protection is off only when the version is out of range and "GameName" is empty. For
            // example, ExtVer 0 with an empty name returns false, but ExtVer 0 with any name set
            // returns true.
            if( intSetting < MIN_EXT_VERSION || intSetting > 130003 ) {
                if( strSetting.Equals( string.Empty ) ) {
                    if( SplashDevMenu.isLogDebugInfo ) {
                        Debug.Log( "CoreDataProtection.checkExternalProtectionEnable : disable (" + MIN_EXT_VERSION + " <= " + intSetting + " <= " + 130003 + ")" );
                    }

                    return false;
                }
            }

            if( SplashDevMenu.isLogDebugInfo ) {
                Debug.Log( "CoreDataProtection.checkExternalProtectionEnable : enable (" + MIN_EXT_VERSION + " <= " + intSetting + " <= " + 130003 + ")" );
            }

            return true;
        }

        private static bool checkIntegrityOfSave( string prefsLineName, string data ) {
            var prefsProtectionName = PlayerPrefs.GetString( "GameName", string.Empty );

            if( !prefsProtectionName.Equals( PROTECTION_NAME ) ) {
                Debug.LogError( "CoreDataProtection.checkIntegrityOfSave : ProtectionEnable is empty" );
                return false;
            }

            var prefsName = generatePrefsName( prefsLineName );

            // If there is no stored data, there is nothing to verify, and any leftover hash is
            // removed.
            if( !PlayerPrefs.HasKey( prefsLineName ) ) {
                PlayerPrefs.DeleteKey( prefsName );
                return true;
            }

            // Stored data without its hash key fails, which also happens when a changed device ID
            // yields a different derived key name.
            if( !PlayerPrefs.HasKey( prefsName ) && PlayerPrefs.HasKey( prefsLineName ) ) {
                Debug.LogError( "CoreDataProtection.checkIntegrityOfSave : PlayerPrefs not valid key: " + prefsName + " by prefs line: " + prefsLineName );
                return false;
            }

            var calculatedHash = calculateHash( prefsLineName, data );

            var realtimeHash = PlayerPrefs.GetInt( prefsName, 0 );

            if( calculatedHash != realtimeHash ) {
                Debug.LogError( "CoreDataProtection.checkIntegrityOfSave : realtimeHash: " + realtimeHash + " not equals cryptHash: " + calculatedHash );
                return false;
            }

            return true;
        }

        private static int calculateHash( string prefsLineName, string data ) {
            // The line name, data and device ID are concatenated with no separator, transformed,
            // and then reduced to an int with string.GetHashCode.
            var wordToCrypt = prefsLineName + data + CoreDataSync.service_DeviceID;
            var cryptString = CryptUtils.CryptDecriptString( wordToCrypt, DEFAULT_XOR_KEY );
            int calculatedHash = cryptString.GetHashCode();
            return calculatedHash;
        }

        private static string generatePrefsName( string prefsLineName ) {
            // The derived key name leaves out the data, so it stays fixed while the data changes.
            var wordToCrypt = prefsLineName + CoreDataSync.service_DeviceID;
            var cryptString = CryptUtils.CryptDecriptString( wordToCrypt, DEFAULT_XOR_KEY );
            return cryptString;
        }
    }
}
