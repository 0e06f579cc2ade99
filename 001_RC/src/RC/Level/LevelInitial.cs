/*
 * Scene component whose Awake runs once the level map is present. It registers itself as the
 * static instance, builds CoreDataShop.LevelConfig from itself and passes its top and bottom
 * limits to CarBlackBox. It then sets 2D physics gravity for the current level and announces the
 * map through LevelMapWasInit. Other code reaches it through Instance and WasInit, and both fall
 * back to null and false once the component is disabled or destroyed.
 */
using System;
using static RC.Level.Level;
using RC.UI;
using UnityEngine;

namespace RC.Level
{
	public class LevelInitial : MonoBehaviour 
	{
		/// <summary>
		/// делегат, вызывается одной из последних операций, когда карта полностью загружена
		/// </summary>
		public static Action<LevelInitial> LevelMapWasInit = (obj) => {};
		
		/// <summary>
		/// Used only when CoreDataShop.AllLevelsInfo has no entry for the current level and the
		/// level is not Tournament.
		/// </summary>
		private static readonly float DEFAULT_GRAVITATION = 9.8f;

		[SerializeField]
		private LevelConfig config;

		private static LevelInitial levelInitial = null;
		private bool wasInit;

		public LevelConfig Config
		{
			get
			{
				return config;
			}
		}

		public static LevelInitial Instance
		{
			get
			{
				return LevelInitial.levelInitial;    
			}
		}

		public static bool WasInit
		{
			get
			{
				// Returns false when no instance is registered, including after OnDisable or
				// OnDestroy.
				if (LevelInitial.levelInitial == null)
				{
					return false;	
				}
				
				return LevelInitial.levelInitial.wasInit;
			}
		}


		void Awake() 
		{
			LevelInitial.levelInitial = this;
			
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : id " + CoreData.CurrentLevel.levelID);
			
			// Built from this component, so Config must already hold the level's values; the debug
			// lines after it only log the resulting sprite ids.
			CoreDataShop.LevelConfig = new RC.DataItem.LevelConfigurations(this);
			
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : IdMd1SlicedSprite: id " + CoreDataShop.LevelConfig.IdMd1SlicedSprite);
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : IdMd1Sprite: id " + CoreDataShop.LevelConfig.IdMd1Sprite);
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : IdMd2SlicedSprite: id " + CoreDataShop.LevelConfig.IdMd2SlicedSprite);
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : IdMd2Sprite: id " + CoreDataShop.LevelConfig.IdMd2Sprite);
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : IdMd3SlicedSprite: id " + CoreDataShop.LevelConfig.IdMd3SlicedSprite);
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : IdMd3Sprite: id " + CoreDataShop.LevelConfig.IdMd3Sprite);
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : IdSkyObjectSprite: id " + CoreDataShop.LevelConfig.IdSkyObjectSprite);
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : IdSkySlicedSprite: id " + CoreDataShop.LevelConfig.IdSkySlicedSprite);
			
			// The numeric id from CoreData.CurrentLevel is cast to the LevelName enum that keys
			// AllLevelsInfo and selects the tournament case.
			LevelName levelName = (LevelName)CoreData.CurrentLevel.levelID;
			
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : name " + levelName);
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : LevelTopPosition " + this.Config.LevelTopPosition);
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : LevelBottomPosition " + this.Config.LevelBottomPosition);
			
			CarBlackBox.TopCriticalAltitude = this.Config.LevelTopPosition;
			CarBlackBox.BottomCriticalAltitude = this.Config.LevelBottomPosition;
			
			// Later steps override earlier ones: the default, then the level's own GravityForce,
			// then tournament gravity. For example, GravityForce 5 gives Physics2D.gravity (0,
			// -5).
			float gravitation = DEFAULT_GRAVITATION;
			if (CoreDataShop.AllLevelsInfo.ContainsKey(levelName))
			{
				gravitation = CoreDataShop.AllLevelsInfo[levelName].GravityForce;
			}

			if (levelName == LevelName.Tournament)
			{
				gravitation = CoreDataSocial.Tournament.tournamentData.Gravity;
			}

			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : gravity " + gravitation);
			Physics2D.gravity = new Vector2(0.0f, -1.0f * gravitation);
			
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelInitial.Awake : send event LevelMapWasInit(this);");
			LevelMapWasInit(this);
			this.wasInit = true;

			// On the first race the cross-fade element is turned off; on every later race the
			// fade-in animation starts instead.
			if (CoreData.MainData.TotalRaceCount == 1)
			{
				SceneSwitcher.TurnOffCrossFadeElement();
			}
			else
			{
				SceneSwitcher.StartFadeInAnimation();
			}
		}

		void OnDestroy()
		{
			LevelInitial.levelInitial = null;
		}

		void OnDisable()
		{
			// Clearing here too means a disabled but still existing component is no longer
			// returned by Instance.
			LevelInitial.levelInitial = null;
		}
	}
}
