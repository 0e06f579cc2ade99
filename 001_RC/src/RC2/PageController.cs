/*
 * Moves the main menu camera between pages and keeps a back stack of page ids in static state, so
 * other code can call it without a reference. Awake copies the inspector settings into statics,
 * which the static move methods and the tween setter read. A move pushes the current id and calls
 * goToPage. goToPage records the new page, snaps Camera.main to its start and fires OnGoOutStart
 * on the old page. It then starts a monitor that blocks further moves for the tween's duration and
 * tweens MainMenuCameraTransform to the page. When the monitor ends, the old page's
 * CameraGoOutFromePage runs, followed by the new page's OnComeInEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using RC.UI;
using UnityEngine;

namespace RC2
{
	[AddComponentMenu("RC2/PageController")]
	public class PageController : MonoBehaviour
	{
		/// <summary>
		/// This field is static, so it outlives this component. MainMenuController reads it after a
		/// reload.
		/// </summary>
		private static Pages.Id currentPageCache = Pages.Id.None;

		[SerializeField]
		private float duration = 0.5f;

		[SerializeField]
		private Transform mainMenuCameraTransform;

		[SerializeField]
		private Ease easeType;

		[SerializeField]
		private AnimationCurve easeCurve = new AnimationCurve(
			                                   new Keyframe(0, 0),
			                                   new Keyframe(1, 1)
		                                   );

		[SerializeField]
		private DOEOpeningClosing openAnimation;

		private static Transform MainMenuCameraTransform;
		private static float durationStatic;
		private static Ease easeTypeStatic;
		private static AnimationCurve easeCurveStatic;
		private static DOEOpeningClosing openAnimationStatic;

		private static bool canShowOffers = false;

		/// <summary>
		/// The handle for the running monitor. It is cleared when the monitor ends or is stopped.
		/// </summary>
		private static Coroutine monitorСompletionCoroutine;
		private static MonoBehaviour sourceCoroutine;

		private static Action onCompleteAction;

		public static Pages.Id CurrentPage
		{
			get { return currentPageCache; }
			private set { currentPageCache = value; }
		}

		public static bool CanShowOffers
		{
			get { return canShowOffers; }
			private set { canShowOffers = value; }
		}

		private static Stack<Pages.Id> pageStack = new Stack<Pages.Id>();

		private static DG.Tweening.Tweener cameraMoveAnimationCache;
		/// <summary>
		/// This is false while a transition runs. Moves and back requests made during that time are
		/// dropped, not queued.
		/// </summary>
		private static bool isComplateCache = true;

		public static bool IsComplate
		{
			get { return isComplateCache; }
		}

		private static DG.Tweening.Tweener cameraMoveAnimation
		{
			get { return cameraMoveAnimationCache; }
			// Kills the previous tween before it is replaced. The incoming value must be non-null,
			// because an ease is applied to it at once. INTERNAL_Custom selects the curve.
			set
			{
				if (cameraMoveAnimationCache != null)
				{
					if (!cameraMoveAnimation.IsComplete() && onCompleteAction != null)
					{
						onCompleteAction();
						onCompleteAction = null;
					}

					cameraMoveAnimationCache.Kill();
				}
				cameraMoveAnimationCache = value;

				if (easeTypeStatic == Ease.INTERNAL_Custom)
				{
					cameraMoveAnimationCache.SetEase(easeCurveStatic);
				}
				else
				{
					cameraMoveAnimationCache.SetEase(easeTypeStatic);
				}
			}
		}

		/// <summary>
		/// The empty delegate lets Invoke run with no subscribers.
		/// </summary>
		public static event Action UpdatePosition = () => { };

		private void Awake()
		{
			MainMenuCameraTransform = mainMenuCameraTransform;
			durationStatic = duration;
			easeTypeStatic = easeType;
			easeCurveStatic = easeCurve;
			openAnimationStatic = openAnimation;
			sourceCoroutine = this;
		}

		private void OnEnable()
		{
			CameraConfig.OnCameraZoomFactorChanged += updateAllPages;
			// Runs once on enable, so the pages match the current zoom.
			updateAllPages();
		}

		private void OnDisable()
		{
			// The monitor is stopped here and cannot clear the flag itself, so the flag is reset
			// here instead.
			isComplateCache = true;
			if (monitorСompletionCoroutine != null)
			{
				StopCoroutine(monitorСompletionCoroutine);
				monitorСompletionCoroutine = null;
			}
			CameraConfig.OnCameraZoomFactorChanged -= updateAllPages;
		}

		public void GoBackMethod()
		{
			GoBackFunc();
		}

		public void MoveToPageMethod(Page page)
		{
			MoveToPageFunc(page);
		}

		public void MoveToPageById(Pages.Id id)
		{
			Page page = Pages.Get(id);
			MoveToPageFunc(page);
		}

		public static bool PageStackIsClean()
		{
			return pageStack.Count <= 0 ? true : false;
		}

		public static void MoveToPageByIdFunc(Pages.Id id)
		{
			Page page = Pages.Get(id);
			MoveToPageFunc(page);
		}

		/// <summary>
		/// Pushes the current id even when it is None. Pages.Get returns null for None, so a later
		/// back step aborts.
		/// </summary>
		public static void MoveToPageFunc(Page page)
		{
			// check move allowed
			if (!isComplateCache)
			{
				return;
			}
			
			Debug.LogFormat("PageController.MoveToPageFunc ((7fa8c-1e9eac) : page.PageId:{0}, stack : {1}", page.PageId.ToString(), pageStackToString);
			pageStack.Push(CurrentPage);
			goToPage(page);
		}

		private static string pageStackToString
		{
			get
			{
				return string.Empty;
			}
		}

		public static void GoBackFunc()
		{
			// check back allowed
			if (!isComplateCache || pageStack.Count <= 0)
			{
				return;
			}

			Page currentPage = Pages.Get(CurrentPage);
			// LockBack is checked before popping, so the stack stays unchanged.
			if (currentPage.LockBack)
			{
				return;
			}
			
			Debug.LogFormat("PageController.GoBackFunc ((7fa8c-1e9eac) : stack : {0}", pageStackToString);
			// The id is popped before the null check, so an unregistered id such as None is
			// discarded.
			Page P = Pages.Get(pageStack.Pop());
			if (P == null)
			{
				//abort operation
				return;
			}
			goToPage(P);
		}

		private void updateAllPages()
		{
			UpdatePosition.Invoke();
		}

		public static void SetFisrtPage(Page page)
		{
			CurrentPage = page.PageId;
			CanShowOffers = page.CanShowOffers;
			Debug.LogFormat("PageController.SetFisrtPage  ((7fa8c-6f2afe) : page.PageId : {0}, stack : {1}", page.PageId, pageStackToString);
		}

		/// <summary>
		/// Changes the current page and the stack without moving the camera or starting a
		/// transition.
		/// </summary>
		public static void NextPage(Page newCurrentPage)
		{
			pageStack.Push(CurrentPage);
			setCurrentPage(newCurrentPage);
			Debug.LogFormat("PageController.NextPage ((7fa8c-80b53) : newCurrentPage.PageId : {0}, stack : {1}", newCurrentPage.PageId, pageStackToString);
		}

		/// <summary>
		/// Snaps both MainMenuCameraTransform and Camera.main to the page's start without a tween.
		/// </summary>
		public static void ReopenPage()
		{
			Page page = Pages.Get(CurrentPage);
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("PageController.ReopenPage ((7fa8c-530218) :  currentPage " + CurrentPage);
			}
			if (page == null)
			{
				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("PageController.ReopenPage ((7fa8c-530218) : page : null");
				}
				return;
			}
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("PageController.ReopenPage ((7fa8c-530218) : page.PagePosition : " + page.PagePosition);
			}
			Page.SetPagePosition(MainMenuCameraTransform, page.PagePosition);
			page.CameraComesToPageStart();
		}

		public static void Open()
		{
			openAnimationStatic.Open();
		}

		public static void CompleteOpen()
		{
			openAnimationStatic.CompleteOpen();
		}

		public static void ClearStack()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("PageController.ClearStack ((7fa8c-60a0d9) : Stack is empty");
			}
			pageStack.Clear();
		}

		private static void cameraMoveAnimationTweener(Vector3 newPositionOfCamera)
		{
			cameraMoveAnimation = MainMenuCameraTransform.DOMove(newPositionOfCamera, durationStatic);
		}

		private static void goToPage(Page newCurrentPage)
		{
			// Returns the previous page, or null if the previous id was None.
			Page currentPage = setCurrentPage(newCurrentPage);

			newCurrentPage.CameraComesToPageStart();

			if (currentPage != null)
			{
				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("PageController.goToPage ((7fa8c-27e5c2) : OnGoOutStart " + currentPage.PageId);
				}
				currentPage.OnGoOutStart();
			}

			// StartCoroutine runs the body up to its first yield. At that point the static handle
			// still holds the old monitor, which is stopped and nulled, and the flag is set to
			// false. The new handle is stored only after that.
			monitorСompletionCoroutine = sourceCoroutine.StartCoroutine(monitorCompletion(currentPage, newCurrentPage));

			Vector3 newCameraPosition = newCurrentPage.transform.position;
			// The target x and y come from the page's world position. The z keeps the camera's
			// local z.
			newCameraPosition.z = MainMenuCameraTransform.localPosition.z;
			cameraMoveAnimationTweener(newCameraPosition);
		}

		private static Page setCurrentPage(Page page)
		{
			Page currentPage = null;
			if (CurrentPage != Pages.Id.None)
			{
				currentPage = Pages.Get(CurrentPage);
			}

			CurrentPage = page.PageId;
			CanShowOffers = page.CanShowOffers;
			return currentPage;
		}

		private static IEnumerator monitorCompletion(Page current, Page target)
		{
			// stop old monitor
			if (monitorСompletionCoroutine != null)
			{
				sourceCoroutine.StopCoroutine(monitorСompletionCoroutine);
				monitorСompletionCoroutine = null;
			}

			isComplateCache = false;
			// Waits 0.01 s less than the tween, so with a duration of 0.5 the flag clears at 0.49
			// s, just before the camera arrives.
			yield return new WaitForSeconds(durationStatic - 0.01f);
			isComplateCache = true;
			monitorСompletionCoroutine = null;

			if (current != null)
			{
				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("PageController.monitorCompletion  ((7fa8c-7f0eff) : CameraGoOutFromePage()" + target.PageId);
				}
				current.CameraGoOutFromePage();
			}

			if (target != null)
			{
				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("PageController.monitorCompletion  ((7fa8c-7f0eff) : OnComeInEnd " + target.PageId);
				}
				target.OnComeInEnd();
			}
		}
	}
}
