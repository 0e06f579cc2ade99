/*
 * Singleton holder for the currency bars. Show reparents it under a given object, centers it and
 * activates it. The crystal bar opens the coins shop, and its plus icon shows only outside the
 * pause, finish and running-game states; the icon is refreshed on every game state change. The
 * special bar starts hidden, and its click handler is attached only through enableCandy.
 */
using System;
using RC;
using UnityEngine;

namespace RC2
{
	public class BarController : MonoBehaviour
	{
		[SerializeField]
		MoneyBar specialBar;
		[SerializeField]
		MoneyBar crystalBar;
		static BarController _instance;
				
		public static BarController Instance{
			get{
				return RC2Utill.GetInstance(ref _instance);
			}
		}

		void Awake ()
		{
			// Awake claims the singleton, so Instance returns this object once it has woken.
			_instance = this;
		}
        void OnEnable()
        {
            specialBar.gameObject.SetActive(false);
            enableCandy = false;
			crystalBar.OnClick			+= crystalBarOnClick;
			CoreData.GameStateChanged 	+= gameStateChangedReaction;
        }
		void OnDisable(){
			enableCandy = false;
			crystalBar.OnClick 			-= crystalBarOnClick;
			CoreData.GameStateChanged	-= gameStateChangedReaction;
		}
		public static void Show(MonoBehaviour obj){
			var instance = Instance;
			if(instance == null){
				return;
			}
			instance.transform.parent = obj.transform;
			instance.transform.localPosition = Vector3.zero;
			instance.gameObject.SetActive(true);
		}

		bool enableCandyCache;
		/// <summary>
		/// Skipping equal values keeps the click handler from being added or removed twice.
		/// </summary>
		bool enableCandy{
			set{
				if(enableCandyCache == value){
					return;
				}
				enableCandyCache = value;
				if(value){
					specialBar.OnClick 		+= specialBarOnClick;
				}
				else{
					specialBar.OnClick 		-= specialBarOnClick;
				}
			}
		}

		void specialBarOnClick(){
			SplashController.Instance.getTokensOffer.OpenSplash();
		}

		void crystalBarOnClick(){
			var gameState = CoreData.gameState;
			// Clicks are ignored while paused, finished or racing, matching the states where the
			// plus icon is hidden.
			if(gameState != CoreData.GameState.pause && gameState != CoreData.GameState.finish && gameState != CoreData.GameState.gameRuning){
				var splash = SplashController.Instance.splashCoinsShop;
				splash.needCrystals = -1;
				splash.OpenSplash();
			}
		}

		void gameStateChangedReaction(object sender, EventArgs e){
			var gameState = CoreData.gameState;
			if(gameState != CoreData.GameState.pause && gameState != CoreData.GameState.finish && gameState != CoreData.GameState.gameRuning){
				crystalBar.enablePlusIcon();
			}
			else{
				crystalBar.disablePlusIcon();
			}

		}
	}
}
