/*
 * Trophy details popup. SetContent fills the title, the description and a scrolling list of task
 * rows for one trophy, cloning the row prefab as needed and stacking rows downward by their
 * measured height. It then sizes the scroll content and the top and bottom masks to match. The
 * get-it-now button closes this popup and then opens the completion popup for the same trophy.
 * OnDisable resets the trophy ID and hides all rows.
 */
using UnityEngine;
using System.Collections.Generic;
using RC.DataItem;

namespace RC{
	public class SplashTrophies : SplashBase {
		[SerializeField]
		tk2dUIScrollableArea scroll;
		[SerializeField]
		RC.UI.SimpleBtn closeButton;
		[SerializeField]
		ElementOfTrophies elementPref;
		[SerializeField]
		tk2dUIMask maskTop;
		[SerializeField]
		tk2dUIMask maskBottom;
		[SerializeField]
		ShadowTextMesh titleText;
		[SerializeField]
		tk2dTextMesh infoText;
		[SerializeField]
		RC.UI.SimpleBtn getItNowBtn;
		[SerializeField]
		float spaceBetspaceBetweenElements = 0.2f;

		List<CoreDataShop.TrophyTask> taskList = new List<CoreDataShop.TrophyTask>();
		List<ElementOfTrophies> elements = new List<ElementOfTrophies>();

		int trophyID = -1;

		protected override void OnEnable () {
			closeButton.OnButtonClick += closeButtonClick;
			getItNowBtn.OnButtonClick += getItNowBtnClick;

			getItNowBtn.SetText(TextPresets.Get(TextPresets.GET_IT_NOW), 0.65f);
		}

		protected override void Start () {
			base.Start ();
			gameObject.SetActive(false);
		}

		protected override void OnDisable () {
			trophyID = -1;
			taskList = new List<CoreDataShop.TrophyTask>();
			// SetContent hides the prefab at its end, so this restores it before the next fill.
			// Rows beyond the next trophy's task count stay hidden.
			elementPref.gameObject.SetActive(true);
			foreach (var task in elements) {
				task.gameObject.SetActive (false);
			}
			closeButton.OnButtonClick -= closeButtonClick;
			getItNowBtn.OnButtonClick -= getItNowBtnClick;
		}

		void closeButtonClick(object obj){
			CloseSplash();
		}

		void getItNowBtnClick(object obj){
			// A negative ID means no trophy is loaded: either it was reset on disable or
			// SetContent rejected the ID.
			if(trophyID < 0){
				CloseSplash();
				return;
			}
			var splash = SplashController.Instance.splashTrophiesComplete;
			splash.SetContent(trophyID);
			// Opens the completion popup only after this one has finished closing, then clears
			// itself so it runs once.
			OnClose = ()=>{
				splash.OpenSplash();
				OnClose = null;
			};

			CloseSplash();
		}

		public void SetContent(int trophyID){
			if(!CoreDataShop.AllTrophies.ContainsKey(trophyID)){
				Debug.LogWarning("SplashTrophies.SetContent : Splash trophies cannot set content by ID: " + trophyID);
				return;
			}

			this.trophyID = trophyID;
			var prefData = CoreDataShop.AllTrophies[trophyID];
			titleText.setText(TextPresets.Get(prefData.LocalizationCodeName));
			infoText.text = TextPresets.Get(prefData.LocalizationCodeAnnotation);
			getItNowBtn.gameObject.SetActive(prefData.PurchaseType != CoreDataShop.PurchaseType.NONE);
			taskList = prefData.TaskList;

			// The row pool only grows. Rows left over from a larger trophy are reused later and
			// never destroyed.
			for (int i = 0; i < taskList.Count; i++){
				if(elements.Count <= i){
					ElementOfTrophies newElemOfTrophies = Object.Instantiate(elementPref);
					newElemOfTrophies.transform.parent = elementPref.transform.parent;
					elements.Add(newElemOfTrophies);
				}
			}

			float totalHeightOfAllText = 0f;

			for (int i = 0; i < taskList.Count; i++){
				var elem = elements[i];
				var task = taskList[i];
				// An unknown task is skipped and adds no height to the list.
				if(!CoreDataShop.AllTrophyTask.ContainsKey(task)){
					Debug.LogWarning("SplashTrophies.SetContent : Trophy tasks not contains task: " + task.ToString());
					continue;
				}
				bool complete = CoreDataShop.AllTrophyTask[task].State == BaseTrophyTask.TrophyTaskState.COMPLETE;
				elem.SetContent(complete, TextPresets.Get(CoreDataShop.AllTrophyTask[task].LocalizationCodeDescription));

				// The offset runs negative, and each row sits at the running total of height plus
				// spacing. For example, heights 1.0 and 1.4 with spacing 0.2 place rows at -1.2
				// and -2.8, giving a content length of 2.8.
				totalHeightOfAllText -= elem.HeightOfText + spaceBetspaceBetweenElements;
				elem.transform.localPosition = new Vector3(0, totalHeightOfAllText, 0);
			}

			totalHeightOfAllText *= -1;

			scroll.ContentLength = totalHeightOfAllText;

			// Each mask is as tall as the content. The top mask is centered above the origin, and
			// the bottom one is centered just below the visible area.
			maskTop.size.y = totalHeightOfAllText;
			maskTop.transform.localPosition = Vector3.up * totalHeightOfAllText * 0.5f;
			maskTop.Build();

			maskBottom.size.y = totalHeightOfAllText;
			maskBottom.transform.localPosition = Vector3.down * (totalHeightOfAllText * 0.5f + scroll.VisibleAreaLength);
			maskBottom.Build();


			elementPref.gameObject.SetActive(false);
		}
	}
}
