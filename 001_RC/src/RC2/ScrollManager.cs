/*
 * Maps a tk2d scrollable area's normalized 0 to 1 value onto a pool of equally sized planes.
 * sharePlaneFromeContent is the part of that value one plane takes; it is recomputed when the
 * plane count or visible length changes, and a plane index is the value divided by it.
 * UpdateVisiblePlanes tracks the visible index range, widened by an enterAndExitLines margin, and
 * calls OnEnter or OnExit on planes crossing it. OnDown, OnUp and snapp decide when
 * FindeCurrentPlane snaps to the nearest plane, tweening the scroll and raising
 * CurrentPlaneChanged; initialize must run before any other member is used.
 */
using System;
using System.Linq;
using RC.UI;
using DG.Tweening;
using UnityEngine;

namespace RC2{
	public class ScrollManager<T> : GenerationData where T : BasePlane{

		tk2dUIScrollableArea scroll;
		BasePlane planePref;

		System.Action<float> setterScrollPosition;
		float enterAndExitLines;
		/// <summary>
		/// Normalized scroll value taken by one plane; 1 when the content fits inside the visible
		/// area.
		/// </summary>
		float sharePlaneFromeContent = 1;
		RC2Utill.RCGetter<float> enterAndExitLinesGetter;

		bool _isScrollingAllowed = true;
		public bool isScrollingAllowed{
			get{
				return _isScrollingAllowed;
			}
			// Turns the collider and the scroll component off or on together; OnDown and OnUp also
			// return early while this is false.
			set{
				_isScrollingAllowed = value;
				scroll.GetComponent<Collider>().enabled = value;
				scroll.enabled = value;

			}

		}


		/// <summary>
		/// True while a snap tween runs; snapp starts no other snap until its OnComplete clears the
		/// flag.
		/// </summary>
		bool animated = false;

		/// <summary>
		/// isDown is set by OnDown and cleared by OnUp, and snapping happens only after release.
		/// prevValue and currValue hold DestValue from the last two UpdateVisiblePlanes calls.
		/// </summary>
		bool isDown = false;
		float prevValue;
		float currValue;

		Pool<T> planes;
		public Pool<T> Planes{
			get{
				return planes;
			}
		}
		public int NumberOfPlanes{
			get{
				return planes.Count;
			}
			set{
				planes.Count = value;
			}
		}
			
		Tween scrollAnimationCache = null;
		Tween scrollAnimation{
			set{
				DOEAnimation.SetTween(ref scrollAnimationCache, value);
			} 
		}

		public float TotalSizeOfPlane{
			get{
				if(scroll.scrollAxes == tk2dUIScrollableArea.Axes.XAxis)
					return planePref.TotalWidth;
				return planePref.TotalHeight;
			}
		}

		int currentPlaneCache = 0;
		public int CurrentPlane{
			get{
				return currentPlaneCache;
			}
		}

		public System.Action<int> CurrentPlaneChanged = a=>{};
		int leftVisiblePlane = 0, rightVisiblePlane = 0;

		public int LeftVisiblePlane{
			get{
				return leftVisiblePlane;
			}
		}
		public int RightVisiblePlane{
			get{
				return rightVisiblePlane;
			}
		}
		public float ScrollPosition{
			get{
				return scroll.Value;
			}
		}
		public float VisibleAreaLength{
			get{
				return scroll.VisibleAreaLength;
			}
			set{
				scroll.VisibleAreaLength = value;
				updateSharePlaneFromeContent ();
				findVisiblePlanes ();
			}
		}

		/// <summary>
		/// Count changes are subscribed before planes.Count is set, so ContentLength and the share
		/// get computed, and the visible length is set first so the share uses it. The start
		/// position then snaps to the nearest plane without animation. Returns this for chaining.
		/// </summary>
		public ScrollManager<T> initialize(tk2dUIScrollableArea scroll, Pool<T> planes, RC2Utill.RCGetter<float> enterAndExitLinesGetter, 
			int numberOfPlanes, float visibleAreaLength, float scrollPosition, System.Action<float> setterScrollPosition){
			
			this.scroll = scroll;
			this.planes = planes;
			this.enterAndExitLinesGetter = enterAndExitLinesGetter;
			this.setterScrollPosition = setterScrollPosition;

			planePref = (BasePlane)planes.Pref;

			planes.OnCountChanged += onCountOfPlanesChanged;

			enterAndExitLines = enterAndExitLinesGetter ();
			scroll.VisibleAreaLength = visibleAreaLength;
			planes.Count = numberOfPlanes;

			FindeCurrentPlane (scrollPosition, false, 0, true);
			findVisiblePlanes ();
			return this;
		}

		public void OnDown(){
			if (!isScrollingAllowed)
				return;
			scrollAnimation = null;
			// Resets animated so a snap interrupted by a new press doesn't block later snapping.
			isDown = true;
			animated = false;
		}

		public void OnUp(float sensitivity = 0, bool snapping = false, float snappingThreshold = 10f){
			if (!isScrollingAllowed)
				return;
			isDown = false;
			if (snapping)
				snapp (sensitivity, snappingThreshold);
		}

		/// <summary>
		/// Example: numberPlane 2.3, margin 1 and 1.5 planes per window give first = ceil(1.3) - 1
		/// = 1 and last = ceil(4.8) = 5, both then clamped to the pool.
		/// </summary>
		public void UpdateVisiblePlanes(bool enterExitEnable, float sensitivity = 0, 
			bool snapping = false, float snappingThreshold = 10f){
			enterAndExitLines = enterAndExitLinesGetter ();
			// A NaN scroll value counts as 0.
			float scrollPosition = float.IsNaN(scroll.Value) ? 0 : scroll.Value;
			float maxPlanesInWindow = scroll.VisibleAreaLength / TotalSizeOfPlane;
			float numberPlane = scrollPosition / sharePlaneFromeContent;

			int firstVisitablePlane = (int)Mathf.Ceil(numberPlane - enterAndExitLines) - 1;
			firstVisitablePlane = Mathf.Clamp(firstVisitablePlane, 0, planes.Count - 1);

			int lastVisitablePlane = (int)Mathf.Ceil(maxPlanesInWindow + numberPlane + enterAndExitLines);
			lastVisitablePlane = Mathf.Clamp(lastVisitablePlane, firstVisitablePlane, planes.Count - 1);

			if(setterScrollPosition != null)
				setterScrollPosition (scrollPosition);

			// Animation on enter and exit.
			if (enterExitEnable) {
				// Planes between the old and new bounds are notified: a left edge moving right
				// exits them and one moving left enters them; the right edge is walked from the
				// outer index inward.
				if (leftVisiblePlane < firstVisitablePlane) {
					for (int i = leftVisiblePlane; i < firstVisitablePlane; i++)
						planes [i].OnExit ();
				} else if (firstVisitablePlane < leftVisiblePlane){
					for (int i = firstVisitablePlane; i < leftVisiblePlane; ++i)
						planes [i].OnEnter ();
				}

				if (lastVisitablePlane > rightVisiblePlane) {
					for (int i = lastVisitablePlane; i > rightVisiblePlane; --i)
						planes [i].OnEnter ();
				} else if (rightVisiblePlane > lastVisitablePlane) {
					for (int i = rightVisiblePlane; i > lastVisitablePlane; --i)
						planes [i].OnExit ();
				}
			}
			leftVisiblePlane = firstVisitablePlane;
			rightVisiblePlane = lastVisitablePlane;

			prevValue = currValue;
			currValue = scroll.DestValue;

			if (snapping)
				snapp (sensitivity, snappingThreshold);
		}

		/// <summary>
		/// Snaps only when released and not animating, and only if the last DestValue change or the
		/// swipe velocity is below the threshold, which is raised to at least 0.06.
		/// </summary>
		void snapp(float sensitivity = 0, float snappingThreshold = 0.01f){
			float changes = Mathf.Abs (prevValue - currValue);
			snappingThreshold = Mathf.Max(snappingThreshold, 0.06f);
			if (!isDown && !animated) {
				if (changes < snappingThreshold)
					FindeCurrentPlane (ScrollPosition, true, sensitivity, true);
				else if (Mathf.Abs (scroll.SwipeCurrVelocity) < snappingThreshold)
					FindeCurrentPlane (ScrollPosition, true, sensitivity, true);
			}
		}
		public void FindeCurrentPlane(int indexOfPanel, bool withAnimation = true, 
			float sensitivity = 0, bool snapping = false){
			FindeCurrentPlane (indexOfPanel * sharePlaneFromeContent, withAnimation, sensitivity, snapping);
		}
		/// <summary>
		/// Positions at or below 0 map to plane 0, and at or above 1 to 1 / share. In between, the
		/// raw index is pushed by sensitivity away from the current plane before rounding. Example:
		/// current 1, share 0.25, position 0.3 give 1.2, plus 0.4 is 1.6, so plane 2.
		/// CurrentPlaneChanged fires only when the plane differs.
		/// </summary>
		public void FindeCurrentPlane(float scrollPosition, 
			bool withAnimation = false, float sensitivity = 0.0f, bool snapping = false){
			float planeIndex = 0;
			var transition  = currentPlaneCache;
			if (scrollPosition <= 0) {
				planeIndex = 0;
			} else if(scrollPosition >= 1) {
				planeIndex = 1 / sharePlaneFromeContent;
			} else {
				transition = currentPlaneCache;
				planeIndex = scrollPosition / sharePlaneFromeContent;

				planeIndex += Mathf.Sign (planeIndex - transition) * sensitivity;
				planeIndex = Mathf.Round (planeIndex);
			}

			currentPlaneCache = Mathf.RoundToInt (planeIndex);
			if (snapping)
				goToScrollPosition (planeIndex * sharePlaneFromeContent, withAnimation);

			if (Math.Abs(transition - currentPlaneCache) > Mathf.Epsilon) {
				CurrentPlaneChanged (Mathf.RoundToInt(planeIndex));
			}
		}

		/// <summary>
		/// Clamped, so indices past the last reachable plane map to 1.
		/// </summary>
		public float GetPositionOfPlane(int plane){
			return Mathf.Clamp01(plane * sharePlaneFromeContent);
		}

		public int GetPlanesIndexByScrollPosition(float postition){
			int plane = (int)Mathf.Round (postition / sharePlaneFromeContent);
			return Mathf.Clamp (plane, 0, planes.Count - 1);
		}

		/// <summary>
		/// Picks the plane nearest value without moving, then sets the scroll to that plane's exact
		/// position and replaces the position callback.
		/// </summary>
		public void SaveScrollPosition(float value, System.Action<float> setter){
			FindeCurrentPlane (value, false);
			scroll.Value = currentPlaneCache * sharePlaneFromeContent;
			setterScrollPosition = setter;
		}
		
		void findVisiblePlanes(){
			float scrollPosition = scroll.Value;
			float maxPlanesInWindow = scroll.VisibleAreaLength / TotalSizeOfPlane;
			float numberPlane = scrollPosition / sharePlaneFromeContent;

			enterAndExitLines = enterAndExitLinesGetter ();
			leftVisiblePlane = (int)Mathf.Ceil(numberPlane - enterAndExitLines) - 1;
			leftVisiblePlane = Mathf.Clamp (leftVisiblePlane, 0, planes.Count - 1);
			// floor(...) + 1 equals ceil except at whole numbers, where it is one higher than
			// UpdateVisiblePlanes would give.
			rightVisiblePlane = (int)Mathf.Floor(maxPlanesInWindow + numberPlane + enterAndExitLines) + 1;
			rightVisiblePlane = Mathf.Clamp (rightVisiblePlane, leftVisiblePlane, planes.Count - 1);
		}
		/// <summary>
		/// Example: plane size 10, ContentLength 40 and visible length 20 give 10 / 20 = 0.5, so a
		/// value of 0.5 is plane 1.
		/// </summary>
		void updateSharePlaneFromeContent(){
			if (scroll.ContentLength > scroll.VisibleAreaLength) {
				sharePlaneFromeContent = TotalSizeOfPlane / (scroll.ContentLength - scroll.VisibleAreaLength);
			} else {
				sharePlaneFromeContent = 1;
			}
		}

		void goToScrollPosition(float scrollPosition, bool withAnimation = true){
			// Returns early when the scroll is already at an end and the target lies beyond it, so
			// no tween runs against the clamp.
			if ((scroll.Value <= 0 && scrollPosition <= 0) 
				|| (scroll.Value >= 1 && scrollPosition >= 1))
				return;
			scrollPosition = Mathf.Clamp (scrollPosition, 0, 1);

			if (withAnimation) {
				animated = true;
				// A 0.3-second tween; animated blocks snapp until it completes.
				scrollAnimation = DOTween.To (()=>scroll.Value, x=>{scroll.Value=x;},
					scrollPosition, 0.3f).OnComplete(()=>{animated = false;});
			} else {
				scroll.Value = scrollPosition;
			}
		}

		void onCountOfPlanesChanged(object obj){
			// The content spans (Count - 1) plane sizes; a single plane gives 0, which makes the
			// share 1.
			scroll.ContentLength = (planes.Count - 1) * TotalSizeOfPlane;
			updateSharePlaneFromeContent ();
		}
	}


}
