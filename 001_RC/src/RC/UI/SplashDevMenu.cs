/*
 * Provides a developer panel for viewing user data and adjusting game settings, built from
 * serializable helper classes that each own a group of buttons. TimeScale steps
 * CoreDataOptions.GameTimeScale up or down by 0.1. RCScrollbar keeps a draggable thumb and a tk2d
 * scrollable area in step in both directions. TrophyProvider cycles through trophies that are
 * neither complete nor empty and can complete the selected one. SplashDevMenu sets its toggles'
 * starting states and attaches their handlers on enable, then detaches the same handlers on
 * disable. isLogDebugInfo is a static flag that other screens read before writing debug logs.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using DG.Tweening;

using RC.DataItem;

using RC2;

using UnityEngine;

namespace RC.UI
{
	public class SplashDevMenu : SplashBase
	{
		[SerializeField]
		RCScrollbar scrollBar;
		[SerializeField]
		Setter setter;
		
		[Header("Other")]
		[SerializeField]
		SimpleBtn goToFinish;
		[SerializeField]
		SimpleBtn clearPrefs;
		[SerializeField]
		SimpleBtn reopenScene;
		[SerializeField]
		SimpleBtn unlockTier;
		[SerializeField]
		BtnOnOff logDebugInfo;
		[SerializeField]
		BtnOnOff godMode;
		[SerializeField]
		BtnOnOff undestructMode;
		[SerializeField]
		BtnOnOff unlimitedFuel;
		[SerializeField]
		BtnOnOff flatTitan;
		[SerializeField]
		SimpleBtn getAllParts;
		[SerializeField]
		SimpleBtn getAllEquips;
		[SerializeField]
		TrophyProvider trophyProvider;
		[SerializeField]
		DevRoulette roulette;
		[SerializeField]
		Notification notification;
		[SerializeField]
		BoolSector boolSector;
		
		[Header("UserInfo")]
		[SerializeField]
		tk2dTextMesh gameVersionText;
		[SerializeField]
		tk2dTextMesh userIdText;
		[SerializeField]
		tk2dTextMesh userNameText;
		[SerializeField]
		tk2dTextMesh lastTrnSeedText;
		[SerializeField]
		tk2dTextMesh lastUserIdText;
		[SerializeField]
		tk2dTextMesh lastSyncIdText;
		[SerializeField]
		tk2dTextMesh deviceIdText;

		[Header("TimeControl")]
		[SerializeField]
		TimeScale timeScale;
		[SerializeField]
		BtnOnOff saveTimeScale;
		[SerializeField]
		BtnOnOff ntpTimeCheat;
		[SerializeField]
		BtnOnOff enableShortDailyTime;
		
		[Header("Crashes")]
		[SerializeField]
		SimpleBtn makeZeroCrash;
		[SerializeField]
		SimpleBtn makeForceAppCrash;
		[SerializeField]
		SimpleBtn makeOutOfRangeCrash;
		[SerializeField]
		SimpleBtn makeCustomExceptionCrash;
		[SerializeField]
		SimpleBtn makeCustomCourutineCrash;
		[SerializeField]
		SimpleBtn makeHandledNullPointerCrash;
		[SerializeField]
		SimpleBtn makeCrash;
		[SerializeField]
		SimpleBtn makeFeedbackCrash;

		[Header("Ad")]
		[SerializeField]
		SimpleBtn startInterstitialAD;
		[SerializeField]
		SimpleBtn startRewardedAD;
		[SerializeField]
		tk2dTextMesh activeAd;

		[SerializeField]
		BtnOnOff usRegionEnable;

		/// <summary>
		/// Holds the value returned by RC2Utill.SetBool when the flag is written under the
		/// LogDebugInfo key.
		/// </summary>
		static int isLogDebugInfoCache = -1;

		public static bool isLogDebugInfo{
			get{
				return false;
			}set{
				isLogDebugInfoCache = RC2Utill.SetBool("LogDebugInfo", value);
			}
		}
		
		/// <summary>
		/// The time scale is loaded before the panel hides itself; because the panel starts
		/// inactive, OnEnable runs each time it is shown.
		/// </summary>
		protected override void Awake(){
			base.Awake();
			timeScale.LoadTimeScale();
			gameObject.SetActive(false);
		}
 		
		/// <summary>
		/// Starting states are set before any handler is attached, so a change event raised by
		/// these assignments reaches none of this class's handlers.
		/// </summary>
		protected override void OnEnable(){
			ntpTimeCheat.stateOn = false;
			enableShortDailyTime.stateOn = false;
			saveTimeScale.stateOn = false;
			godMode.stateOn = false;
			undestructMode.stateOn = false;
			unlimitedFuel.stateOn = false;
			logDebugInfo.stateOn = true;
			usRegionEnable.stateOn = true;
			logDebugInfo.stateOn = isLogDebugInfo;
            
			ntpTimeCheat.OnStateChanged += ntpTimeCheatStateChanged;
			enableShortDailyTime.OnStateChanged += enableShortDailyTimeStateChanged;
			saveTimeScale.OnStateChanged += saveTimeScaleStateChanged;
			godMode.OnStateChanged += godModeOnStateChanged;
			undestructMode.OnStateChanged += undestructModeOnStateChanged;
			unlimitedFuel.OnStateChanged += unlimitedFuelOnStateChanged;
			flatTitan.OnStateChanged += flatTitanOnStateChanged;
			logDebugInfo.OnStateChanged += LogDebugInfoOnStateChanged;
		}
		
		/// <summary>
		/// Each handler attached in OnEnable is detached here, so reopening the panel does not
		/// stack duplicate handlers.
		/// </summary>
		protected override void OnDisable(){
			enableShortDailyTime.OnStateChanged -= enableShortDailyTimeStateChanged;
			ntpTimeCheat.OnStateChanged -= ntpTimeCheatStateChanged;
			saveTimeScale.OnStateChanged -= saveTimeScaleStateChanged;
			godMode.OnStateChanged -= godModeOnStateChanged;
			undestructMode.OnStateChanged -= undestructModeOnStateChanged;
			unlimitedFuel.OnStateChanged -= unlimitedFuelOnStateChanged;
			flatTitan.OnStateChanged -= flatTitanOnStateChanged;
			logDebugInfo.OnStateChanged -= LogDebugInfoOnStateChanged;
		}
		
		void updateUserInfo(){
			gameVersionText.text = CoreDataSync.service_GVer;
			userIdText.text = CoreDataSync.service_GCUserID;
			userNameText.text = CoreDataSync.service_GCUserName;
			// Falls back to the literal text NULL when no tournament seed has been saved.
			lastTrnSeedText.text = PlayerPrefs.GetString("TournamentTodaySeed", "NULL");
			lastUserIdText.text = CoreDataSync.service_OldGCUserID;
			lastSyncIdText.text = CoreDataSync.service_lastSyncID.ToString();
			deviceIdText.text = CoreDataSync.service_DeviceID;
		}

		#region ButtonClickAction
		void enableShortDailyTimeStateChanged(bool state){
			if(state){
				enableShortDailyTime.stateOn = false;
			}
		}

		void ntpTimeCheatStateChanged(bool state){
			if(state){
				ntpTimeCheat.stateOn = false;
			}
		}
		
		void saveTimeScaleStateChanged(bool state){
			if(state){
				saveTimeScale.stateOn = false;
			}
		}
		
		void godModeOnStateChanged(bool state){
			if(state){
				godMode.stateOn = false;
			}
		}
		
		void undestructModeOnStateChanged(bool state){
			if(state){
				undestructMode.stateOn = false;
			}
		}
		
		void unlimitedFuelOnStateChanged(bool state){
			if(state){
				unlimitedFuel.stateOn = false;
			}
		}

		void flatTitanOnStateChanged(bool state){
			if(state){
				flatTitan.stateOn = false;
			}
		}

		void LogDebugInfoOnStateChanged(bool state){
			if(state){
				logDebugInfo.stateOn = false;
			}
		}
		#endregion
	}

	[Serializable]
	class TimeScale{
		const float INACCURACY = 0.05f;
		/// <summary>
		/// Amount added or removed per button press.
		/// </summary>
		const float DELTA_TIME_SCALE = 0.1f;
		
		[SerializeField]
		SimpleBtn TimeScaleDown;
		[SerializeField]
		SimpleBtn TimeScaleUp;
		[SerializeField]
		tk2dTextMesh TimeScaleText;

		static bool saveTimeScaleCache = false;
		
		public static bool SaveTimeScale{
			get{
				return saveTimeScaleCache;
			}set{
				saveTimeScaleCache = value;
				float defaultValue = -1;
				if(value) {
					defaultValue = CoreDataOptions.GameTimeScale;
				}
			}
		}

		/// <summary>
		/// Hooks the two buttons and shows the current value right away, so the label is correct
		/// before the first click.
		/// </summary>
		public void OnEnable(){
			TimeScaleDown.OnButtonClick += downClick;
			TimeScaleUp.OnButtonClick += upClick;
			updateText();
		}
		
		public void OnDisable(){
			TimeScaleDown.OnButtonClick -= downClick;
			TimeScaleUp.OnButtonClick -= upClick;
		}
		
		public void LoadTimeScale(){
		}
		
		/// <summary>
		/// Lowers the scale only while it is above 0.15: from 0.2 one press gives 0.1, and a
		/// further press leaves 0.1 unchanged, so the scale never reaches zero through this button.
		/// </summary>
		void downClick(object obj){
			if (CoreDataOptions.GameTimeScale > 0.15f)
				CoreDataOptions.GameTimeScale -= DELTA_TIME_SCALE;
			updateText();
		}
		
		void upClick(object obj){
			// There is no upper bound, so every press adds 0.1.
			CoreDataOptions.GameTimeScale += DELTA_TIME_SCALE;
			updateText();
		}

		void updateText(){
			// The F format prints two decimals with default culture settings, e.g. 1.1 shows as
			// 1.10.
			TimeScaleText.text = CoreDataOptions.GameTimeScale.ToString("F");
			if(SaveTimeScale){
			}
		}
	}

	[Serializable]
	class RCScrollbar{
		[SerializeField]
		tk2dUIScrollableArea scrollableArea;
		[SerializeField]
		tk2dUIItem scrollBar;
		[SerializeField]
		Transform thumbTransform;
		[SerializeField]
		float scrollBarLength = 13.5f;
		
		/// <summary>
		/// Component used to run the drag coroutine and whose x position serves as the reference
		/// for touch positions.
		/// </summary>
		MonoBehaviour devMenu;
		Tween areaAnimation;
		
		Vector3 thumbPosition;
		float duration = 0.3f;
		
		public void OnEnable(MonoBehaviour monoBehaviour){
			devMenu = monoBehaviour;
			// Thumb's original local y and z are kept; onScroll then writes this vector as-is.
			thumbPosition = new Vector3(0, thumbTransform.localPosition.y, thumbTransform.localPosition.z);
			scrollBar.OnDown += onDown;
			scrollableArea.OnScroll += onScroll;
			// Sets the visible length to one screen width in world units.
			scrollableArea.VisibleAreaLength = CameraConfig.ScreenWidthPerUnits;
			// Called once directly so the thumb matches the current Value before any scroll event
			// arrives.
			onScroll(scrollableArea);
		}

		public void OnDisable(){
			scrollBar.OnDown -= onDown;
			scrollableArea.OnScroll -= onScroll;
		}

		void onDown(){
			devMenu.StartCoroutine(onDownCourutine());
		}
		
		/// <summary>
		/// Runs once per fixed update until the touch ends, re-reading scrollBar.Touch each step so
		/// the area keeps following the finger.
		/// </summary>
		IEnumerator onDownCourutine(){
			tk2dUITouch touch = scrollBar.Touch;
			while(touch.phase != TouchPhase.Ended){
				// Converts the touch x from pixels to world units measured from the screen centre,
				// then shifts it by the panel's offset from the scrollbar.
				float target = (touch.position.x - CameraConfig.ScreenWidth/2) / CameraConfig.PixelsPerMeter;
				target += devMenu.transform.position.x - scrollBar.transform.position.x;
				target = Mathf.Clamp(target, -scrollBarLength / 2, scrollBarLength / 2);
				// Example: with length 13.5, a target of 3.375 gives 3.375 / 13.5 + 0.5 = 0.75.
				moveArea(target / scrollBarLength + 0.5f);
				yield return new WaitForFixedUpdate();
				touch = scrollBar.Touch;
			}
		}

		void onScroll(tk2dUIScrollableArea scroll){
			// Inverse of the drag mapping: a Value of 0.75 gives (0.25) * 13.5 = 3.375.
			float VALUE = (scrollableArea.Value - 0.5f) * scrollBarLength;
			thumbPosition.x = VALUE;
			thumbTransform.localPosition = thumbPosition;
		}
		
		/// <summary>
		/// Each call tweens Value toward the newest clamped target over 0.3 seconds, passing the
		/// new tween through DOEAnimation.SetTween with areaAnimation by reference.
		/// </summary>
		void moveArea(float target){
			target = Mathf.Clamp(target, 0, 1);
			DOEAnimation.SetTween(
				ref areaAnimation, DG.Tweening.DOTween.To(
					() => scrollableArea.Value, 
					value => scrollableArea.Value = value, 
					target, duration)
			);
		}

	}

	[Serializable]
	class TrophyProvider{
		[SerializeField]
		SimpleBtn idPrevButton;
		[SerializeField]
		SimpleBtn idNextButton;
		[SerializeField]
		tk2dTextMesh trophyIDText;
		[SerializeField]
		SimpleBtn provideButton;

		List<int> trophiesId = new List<int>();
		string currentTrophyID;
		int currentTrophyIdIndex;

		/// <summary>
		/// The list is rebuilt on every enable from all trophies ordered by Position, so trophies
		/// dropped earlier are checked again.
		/// </summary>
		public void OnEnable(){
			trophiesId = new List<int>();
			var ads = CoreDataShop.AllTrophies.OrderBy(key => key.Value.Position);
			foreach (var a in ads) {
				trophiesId.Add(a.Key);	
			}
			
			
			idPrevButton.OnButtonClick += prev;
			idNextButton.OnButtonClick += next;
			provideButton.OnButtonClick += provide;
			updateData();
		}
		
		public void OnDisable(){
			idPrevButton.OnButtonClick -= prev;
			idNextButton.OnButtonClick -= next;
			provideButton.OnButtonClick -= provide;
		}
		
		/// <summary>
		/// Wraps the index in both directions, then drops any trophy that is COMPLETE or EMPTY and
		/// repeats at the same index, which now points at the next entry; once the list is empty it
		/// shows [Nothing].
		/// </summary>
		void updateData(){
			if(trophiesId.Count == 0){
				currentTrophyIdIndex = 0;
				currentTrophyID = null;
			}else{
				// C# % keeps the sign, so -1 % 5 gives -1, and the correction below turns it into
				// 4.
				currentTrophyIdIndex %= trophiesId.Count;
				if(currentTrophyIdIndex < 0)
					currentTrophyIdIndex += trophiesId.Count;

				if(CoreDataShop.AllTrophies[trophiesId[currentTrophyIdIndex]].State == TrophyData.TrophyState.COMPLETE 
					|| CoreDataShop.AllTrophies[trophiesId[currentTrophyIdIndex]].State == TrophyData.TrophyState.EMPTY)
				{
					trophiesId.RemoveAt(currentTrophyIdIndex );
					updateData();
					return;
				}
				currentTrophyID = CoreDataShop.AllTrophies[trophiesId[currentTrophyIdIndex]].Name;
			}
			if(currentTrophyID == null){
				trophyIDText.text = "[Nothing]";
			}else{
				trophyIDText.text = currentTrophyID.ToString();
			}
		}

		/// <summary>
		/// Does nothing on an empty list; otherwise marks the current trophy COMPLETE and grants
		/// its parts and equips, and the following updateData then drops it from the list.
		/// </summary>
		void provide(object obj = null){
			if(trophiesId.Count == 0){
				return;
			}
			CoreDataShop.AllTrophies[trophiesId[currentTrophyIdIndex]].SetState(TrophyData.TrophyState.COMPLETE);
			if(CoreDataShop.AllTrophies.ContainsKey(trophiesId[currentTrophyIdIndex])){
				CoreDataShop.AllTrophies[trophiesId[currentTrophyIdIndex]].GetAllPartsAndEquips();
			}
			updateData();
		}
		
		/// <summary>
		/// Only moves the index; updateData wraps it and skips finished trophies.
		/// </summary>
		void prev(object obj = null){
			currentTrophyIdIndex--;
			updateData();
		}
		void next(object obj = null){
			currentTrophyIdIndex++;
			updateData();
		}
	}
}
