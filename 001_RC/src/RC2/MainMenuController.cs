/*
 * Sets up the main menu scene, handles the Escape key and picks which offer splash to show. Awake
 * sets global flags and queues two steps with SequenceInitializer: the special-event lookup at
 * first priority and initialization at last. initialization fades the scene in, syncs data, checks
 * achievements and restores the page that PageController remembers, or the main menu if none is
 * stored. It then shows at most one offer when that page allows it. Escape closes the top splash
 * first, then steps back a page, and quits when the page stack is empty.
 */
using System;
using RC;
using RC.DataItem;
using static RC.GameModeDailyChallenges;
using RC.RoverPart;
using RC.SDK;
using RC.UI;
using UnityEngine;
using Random = UnityEngine.Random;

namespace RC2
{
	[AddComponentMenu("RC2/MainMenuController")]
	public class MainMenuController : MonoBehaviour
	{
		[SerializeField]
		private SimpleBtn devButton;

		[SerializeField]
		private tk2dTextMesh versionText;

		[SerializeField]
		private SimpleBtn btnGetCoins;

		private static MainMenuController _instance;

		/// <summary>
		/// Awake assigns the instance directly. The getter falls back to a scene search.
		/// </summary>
		public static MainMenuController Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<MainMenuController>();
				}
				return _instance;
			}
		}

		private static Action menuAction;

		private void Awake()
		{
			_instance = this;

			DG.Tweening.DOTween.Init(); //add for work with dotween engine

			SplashManager.IsSplashShowingAllowed = true;

			CoreData.gameState = CoreData.GameState.mainMenu;

			//block multitouch
			Input.multiTouchEnabled = false;

			NotificationManager.ClearApplicationBage();

			SequenceInitializer.AddInitialization(SequenceInitializer.Priority.first, "MainMenuController.findSpecialEvent", CoreData.FindSpecialEvent);
			SequenceInitializer.AddInitialization(SequenceInitializer.Priority.last, "MainMenuController.Awake() initialization", initialization);
		}

		private void OnEnable()
		{
			devButton.gameObject.SetActive(false);
			versionText.gameObject.SetActive(false);
		}

		private void OnDisable()
		{
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("MainMenuController.Update");
				}

				// When HideTopSplash returns false, Escape goes to the page stack. When the stack
				// is empty, the app quits.
				if (!SplashController.Instance.HideTopSplash())
				{
					if (!PageController.PageStackIsClean())
					{
						PageController.GoBackFunc();
					}
					else
					{
						HelpshiftSDK.ApplicationQuit();
						Application.Quit();
					}
				}
			}
		}

		private void initialization()
		{
			// Coming from the startLoadingMenu state turns the cross-fade off instead of playing
			// the fade-in.
			if (CoreData.lastGameState != CoreData.GameState.startLoadingMenu)
			{
				SceneSwitcher.StartFadeInAnimation();
			}
			else
			{
				SceneSwitcher.TurnOffCrossFadeElement();
			}

			SyncManager.SendDataToSrv();

			//setAchievements - send to server (if exist) and calculate achievements
			findAchievements();

			// PageController keeps CurrentPage in a static field, so a reloaded menu keeps the
			// last page. Only when none is set does the main menu become the first page.
			if (PageController.CurrentPage == Pages.Id.None)
			{
				PageController.SetFisrtPage(Pages.Instance.MainMenu);
			}

			PageController.ReopenPage();

			if (PageController.CanShowOffers)
			{
				ShowOffers();
			}
		}

		private static void findAchievements()
		{
			GameModeNormal.CheckLevelsForAchievements();

			//server may not send achievements -> send achievement to server
			if (CoreDataShop.AllTrophies[561].State == TrophyData.TrophyState.EMPTY)
			{
				GameCenterSDK.SetAchievements(100f, CoreDataSocial.Achievements.ViewFromAbove);
			}
		}

		public void ShowOffers()
		{
			// Tries the offers in a fixed order and stops at the first one that shows. Nothing is
			// tried while a splash is on top.
			var splashController = SplashController.Instance;
			if (splashController.GetTopSplash() != null)
			{
				return;
			}
			if (splashController.splashLevelUp.CanOpenSplash())
			{
				splashController.splashLevelUp.OpenSplash();
				return;
			}
			if (MessageBox.ShowOffer())
			{
				return;
			}
			if (SplashCouponReward.ShowOffer())
			{
				return;
			}
			if (XmasIsOverOffer.ShowXmasIsOverOffer())
			{
				return;
			}
			if (XmasEventOffer.ShowXmasEventOffer())
			{
				return;
			}
			if (showBigfootOffer())
			{
				return;
			}
			if (showDailyChallengeOffer())
			{
				return;
			}
			
		}
		
		private bool showDailyChallengeOffer()
		{
			// Once the PlayerPrefs key is stored, this offer is not registered again until
			// something deletes the key.
			if (Timer.IsActive)
			{
				return false;
			}
			if (!PlayerPrefs.HasKey("DailyChallengeOfferInCurrentSession") && SplashController.Instance != null)
			{
				PlayerPrefs.SetInt("DailyChallengeOfferInCurrentSession", 1);
				SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.DailyChallengeOffer);
				return true;
			}
			return false;
		}

		private bool showBigfootOffer()
		{
			// A user who owns at least one front bigfoot wheel never gets this offer.
			if (GamePartData.UserParts.ContainsKey(CoreDataShop.PartType.wheel_bigfoot_front)
			    && GamePartData.UserParts[CoreDataShop.PartType.wheel_bigfoot_front] > 0)
			{
				return false;
			}
			if (!PlayerPrefs.HasKey("BigfootOfferInCurrentSession"))
			{
				// The offer shows only when the iterator equals 2 or 12. The key is stored only
				// when SplashController exists, so a missing controller does not use up the offer.
				if (CoreDataSocial.BigFootOfferIterator == 2 || CoreDataSocial.BigFootOfferIterator == 12)
				{
					if (SplashController.Instance != null)
					{
						PlayerPrefs.SetInt("BigfootOfferInCurrentSession", 1);
						SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.BigfootOffer);
						return true;
					}
				}
			}
			return false;
		}
	}
}
