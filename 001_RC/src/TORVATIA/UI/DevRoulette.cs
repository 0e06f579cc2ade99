/*
 * A developer control that picks a delay from 58 steps with two buttons and, on apply, stores a
 * target time that many seconds from now. The step is cached in a static field and persisted in
 * PlayerPrefs. Each change clamps the step, saves it and raises a static event that every enabled
 * instance uses to refresh its label. NextSpinSeconds turns the step into seconds, and SpinsTimes
 * lazily parses and persists the stored target time.
 */
using UnityEngine;
using System;
namespace RC.UI {
	[System.Serializable]
	public class DevRoulette {

		const string DevNextSpinKey = "DevNextSpinKey";
		/// <summary>
		/// The getter treats a negative value as not yet loaded and reads PlayerPrefs, defaulting
		/// to 0.
		/// </summary>
		static int nextSpinCache = -1;
		static  Action onNextSpinChanged = delegate {};

		static int nextSpin {
			get {
				if(nextSpinCache<0) {
					nextSpinCache = PlayerPrefs.GetInt ( DevNextSpinKey, 0 );
				}
				return nextSpinCache;
			}
			set {
				// Clamping keeps the step in 0..MAX_NEXT_SPIN, so pressing down at 0 or up at 57
				// saves the same value again and still raises the event.
				nextSpinCache = Mathf.Clamp ( value, 0, MAX_NEXT_SPIN );
				PlayerPrefs.SetInt ( DevNextSpinKey, nextSpin );
				onNextSpinChanged();
			}
		}

		const float sec_per_minut = 60f;
		const float sec_per_fiveMinut = 300;
		const float sec_per_halfHour = 1800f;
		const float sec_per_day = 86400.0f;

		const int day_by_halfHour = 48;
		const int halfHour_by_fiveMinuts = 6;
		const int fiveMinut_by_minut = 5;

		const int MAX_NEXT_SPIN = 57;

		/// <summary>
		/// Steps 1-5 are whole minutes, 6-10 are five-minute multiples from 10 to 30 minutes, and
		/// 11-57 are half hours from 1 to 24 hours. Example: step 11 gives 11-4 = 7, past 6, then
		/// 7-5 = 2 half hours = 3600 s; step 57 gives 48 × 1800 = 86400 s.
		/// </summary>
		public static float NextSpinSeconds {
			get {
				float t = nextSpin;
				if(t==0) {
					return 0;
				}
				if(t<=fiveMinut_by_minut) {
					return sec_per_minut*t;
				}
				// Subtracting one less than the boundary makes the first five-minute step count 2
				// (10 minutes), so the range continues past 5 minutes without repeating it.
				t-=fiveMinut_by_minut-1;
				if(t<=halfHour_by_fiveMinuts) {
					return sec_per_fiveMinut*t;
				}
				t-=halfHour_by_fiveMinuts-1;

				return sec_per_halfHour*t;
			}
		}

		const string spinTimePlayerPrefsKey = "spinTimePlayerPrefsKey";
		/// <summary>
		/// Null both when no time is set and when not yet loaded, so a missing or unparseable
		/// stored string is read again on every get.
		/// </summary>
		static DateTime? spinsTimes = null;
		public static DateTime? SpinsTimes {
			get {
				if(!spinsTimes.HasValue) {
					string str = PlayerPrefs.GetString ( spinTimePlayerPrefsKey,string.Empty );
					try {
						if(str!=null && str.Length>0) {
							spinsTimes = DateTime.Parse(str);
						}
					}
					catch(Exception exc) {
						Debug.LogError("SplashDevMenu.SpinsTimes : "+exc);
					}
				}
				return spinsTimes;
			}

			set {
				spinsTimes = value;

				if(spinsTimes.HasValue) {
					// Written with ToString and read back with DateTime.Parse, both using the
					// current culture.
					PlayerPrefs.SetString ( spinTimePlayerPrefsKey, spinsTimes.Value.ToString() );
				}
				else {
					PlayerPrefs.DeleteKey ( spinTimePlayerPrefsKey );
				}
			}
		}


		[SerializeField]SimpleBtn nextSpinDownBtn;
		[SerializeField]SimpleBtn nextSpinUpBtn;
		[SerializeField]tk2dTextMesh nextSpinText;

		[SerializeField]SimpleBtn applyBtn;


		public void OnEnable() {
			nextSpinDownBtn.OnButtonClick+=nextSpinDownBtnClick;
			nextSpinUpBtn.OnButtonClick+=nextSpinUpBtnClick;

			applyBtn.OnButtonClick += applyBtnClick;

			// onNextSpinChanged is static, so the handler must be removed in OnDisable or the
			// static delegate keeps calling this instance's updateText.
			onNextSpinChanged+=updateText;
			updateText();
		}


		public void OnDisable() {
			nextSpinDownBtn.OnButtonClick-=nextSpinDownBtnClick;
			nextSpinUpBtn.OnButtonClick-=nextSpinUpBtnClick;

			applyBtn.OnButtonClick -= applyBtnClick;

			onNextSpinChanged-=updateText;
		}



		void nextSpinDownBtnClick(object obj) {
			nextSpin--;
		}
		void nextSpinUpBtnClick(object obj) {
			nextSpin++;
		}
		void applyBtnClick(object obj) {
			float time = NextSpinSeconds;
			if(time>0) {
				// Step 0 gives 0 seconds, which clears the stored time and deletes its key instead
				// of setting it to now.
				SpinsTimes = DateTime.Now.AddSeconds ( time );
			} else {
				SpinsTimes = null;
			}
		}

		void updateText() {
			float time = NextSpinSeconds;
			if(time<=0) {
				nextSpinText.text = "off";
			} else {
				nextSpinText.text = TextFormatter.FormatTimeHhmmss ( NextSpinSeconds );
			}
		}
	}
}
