using System;
using RC.Currency;
using RC.DataItem;
using RC.SDK;
using UnityEngine;

namespace RC.MiniGame
{
    /// <summary>
    /// The 16 sectors of the roulette wheel: the chance and the reward in coins of each (from the
    /// config, CoreDataConfigLoader.applyRouletteConfig) and the sector the last spin stopped on.
    /// The reward is given as soon as the sector is picked (the spin is spent at the same time);
    /// the wheel turns by CurrentSectorAngle to show it. The sector is kept in PlayerPrefs
    /// ("RouletteSector") until the result window has shown it, so a result left unshown comes
    /// back (TryLoad) without being given again.
    /// </summary>
    public static class Sectors
    {
        public const int SECTORS_COUNT = 16;
        private const float SECTOR_ANGLE = 360f / SECTORS_COUNT;
        private const string SAVED_SECTOR_KEY = "RouletteSector";

        /// <summary>Relative chance of each sector (equal until the config sets them).</summary>
        public static float[] SectorProbabilities = equalProbabilities();
        /// <summary>Reward of each sector (none until the config sets them).</summary>
        public static int[] SectorValues = new int[ SECTORS_COUNT ];

        private static int currentSectorIndex = -1;
        private static RouletteResult rouletteResult;

        /// <summary>Rotation of the wheel (degrees around z) that shows the current sector.</summary>
        public static float CurrentSectorAngle
        {
            get
            {
                return currentSectorIndex < 0 ? 0f : currentSectorIndex * SECTOR_ANGLE;
            }
        }

        /// <summary>Reward of the current sector (0 before any spin).</summary>
        public static int CurrentSectorValue
        {
            get
            {
                return currentSectorIndex < 0 || SectorValues == null || currentSectorIndex >= SectorValues.Length ? 0 : SectorValues[ currentSectorIndex ];
            }
        }

        /// <summary>Keeps the roulette's result window, whose end tells that the result was shown.</summary>
        public static void InitSectors( RouletteResult result, Transform spinningPart )
        {
            rouletteResult = result;
        }

        /// <summary>
        /// Picks the sector of a new spin, each with its SectorProbabilities share, gives its
        /// reward (doubled while a roulette DoubleCount game event runs) and keeps it until shown.
        /// </summary>
        public static void FindeNewSector()
        {
            float total = 0f;
            int count = Math.Min( SECTORS_COUNT, SectorProbabilities == null ? 0 : SectorProbabilities.Length );
            for ( int i = 0; i < count; i++ )
            {
                total += Mathf.Max( 0f, SectorProbabilities[ i ] );
            }

            int picked = 0;
            if ( total > 0f )
            {
                float roll = UnityEngine.Random.value * total;
                for ( int i = 0; i < count; i++ )
                {
                    float share = Mathf.Max( 0f, SectorProbabilities[ i ] );
                    if ( share <= 0f )
                        continue;
                    picked = i;
                    if ( roll < share )
                        break;
                    roll -= share;
                }
            }
            else
            {
                picked = UnityEngine.Random.Range( 0, SECTORS_COUNT );
            }

            currentSectorIndex = picked;
            PlayerPrefs.SetInt( SAVED_SECTOR_KEY, picked );

            int reward = CurrentSectorValue;
            if ( GameEventsData.SomeGameEventIsActive )
            {
                GameEvent gameEvent = GameEventsData.ActiveGameEvent;
                if ( gameEvent.CurrentEventTarget == GameEvent.EventTarget.Roulette && gameEvent.CurrentEventType == GameEvent.EventType.DoubleCount )
                    reward *= 2;
            }
            if ( reward > 0 )
            {
                CurrencyManager.AddMoney( reward, CurrencyType.COINS, CurrencyManager.REASON_OF_CHANGE.roulette_get_coins );
                if ( Analytics.Instance != null )
                    Analytics.Instance.LogEventUseSpin( CurrencyType.COINS.ToString(), reward );
            }
            PlayerPrefs.Save();

            waitForResultShown();
        }

        /// <summary>
        /// True when a spin's result is still waiting to be given; it becomes the current sector.
        /// </summary>
        public static bool TryLoad
        {
            get
            {
                int saved = PlayerPrefs.GetInt( SAVED_SECTOR_KEY, -1 );
                if ( saved < 0 || saved >= SECTORS_COUNT )
                    return false;

                currentSectorIndex = saved;
                waitForResultShown();
                return true;
            }
        }

        private static void waitForResultShown()
        {
            if ( rouletteResult == null )
                return;
            rouletteResult.OnComplete -= resultWasShown;
            rouletteResult.OnComplete += resultWasShown;
        }

        private static void resultWasShown()
        {
            if ( rouletteResult != null )
                rouletteResult.OnComplete -= resultWasShown;
            PlayerPrefs.DeleteKey( SAVED_SECTOR_KEY );
            PlayerPrefs.Save();
        }

        private static float[] equalProbabilities()
        {
            float[] probabilities = new float[ SECTORS_COUNT ];
            for ( int i = 0; i < SECTORS_COUNT; i++ )
            {
                probabilities[ i ] = 1f;
            }
            return probabilities;
        }
    }
}
