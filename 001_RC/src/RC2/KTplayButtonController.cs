/*
 * Manages one shared button that opens the KTPlay UI and moves under whichever object calls Show.
 * Awake registers the instance and hides it. Show reparents the button, centres it and activates
 * it. While the button is enabled, it follows the SDK's enable and activity events, and it
 * unsubscribes in OnDisable. When the button was already visible as it moves, a doubler appears at
 * the old spot for half a second.
 */
using UnityEngine;
using RC.SDK;
using RC.UI;


namespace RC2
{
	public class KTplayButtonController : MonoBehaviour
	{
		private static KTplayButtonController _instance;

		public static KTplayButtonController Instance
		{
			get { return RC2Utill.GetInstance(ref _instance); }
		}

		[SerializeField]
		private SimpleBtn ktButton;

		[SerializeField]
		private Transform doubler;

		[SerializeField]
		private Transform activityAvailableFlag;

		private void Awake()
		{
			_instance = this;
			// The button starts hidden until Show activates it.
			gameObject.SetActive(false);
			doubler.gameObject.SetActive(false);
			activityAvailableFlag.gameObject.SetActive(false);
		}

		private void OnEnable()
		{
			// Reads the current SDK state, so the button and flag are correct even before any
			// event arrives.
			if (KTPlaySDK.IsKTPlayEnabled())
			{
				ktButton.gameObject.SetActive(true);
			}
			else
			{
				ktButton.gameObject.SetActive(false);
			}

			activityAvailableFlag.gameObject.SetActive(KTPlaySDK.ActivityStatus);
			
			KTPlaySDK.isEnableEvent += ktplayEnableEvent;
			KTPlaySDK.isActivityEnableEvent += ktplayEnableActivity;

			ktButton.OnButtonClick += OpenKTPlay;
		}

		private void OnDisable()
		{
			KTPlaySDK.isEnableEvent -= ktplayEnableEvent;
			KTPlaySDK.isActivityEnableEvent -= ktplayEnableActivity;

			ktButton.OnButtonClick -= OpenKTPlay;
		}

		private System.Collections.IEnumerator showDoubler(float duration, Vector3 oldPosition)
		{
			// Places the doubler at the world position the button just left.
			doubler.transform.position = oldPosition;
			doubler.gameObject.SetActive(true);

			yield return new WaitForSeconds(duration);

			doubler.gameObject.SetActive(false);
		}

		public static void Show(MonoBehaviour obj)
		{
			if (!KTPlaySDK.IsKTPlayEnabled())
			{
				return;
			}
			if (Instance == null)
			{
				return;
			}

			KTplayButtonController btn = KTplayButtonController.Instance;
			if (btn == null)
			{
				return;
			}
			
			Vector3 oldPosition = btn.transform.position;

			// Reparents the button to the caller. It then zeroes local x and y and keeps local z,
			// which centres it on the caller.
			btn.transform.parent = obj.transform;

			Vector3 bettonPosition = btn.transform.localPosition;
			bettonPosition.x = bettonPosition.y = 0;
			btn.transform.localPosition = bettonPosition;

			// activeSelf is checked before the SetActive(true) call below, so the doubler appears
			// only when the button was already showing. The active button can run the coroutine.
			if (btn.gameObject.activeSelf)
			{
				btn.StartCoroutine(btn.showDoubler(0.5f, oldPosition));
			}
			
			btn.gameObject.SetActive(true);
		}

		private void ktplayEnableEvent(bool isEnable)
		{
			if (isEnable)
			{
				ktButton.gameObject.SetActive(true);
			}
			else
			{
				ktButton.gameObject.SetActive(false);
			}
		}

		private void ktplayEnableActivity(bool hasActivity)
		{
			if (hasActivity)
			{
				activityAvailableFlag.gameObject.SetActive(true);
			}
			else
			{
				activityAvailableFlag.gameObject.SetActive(false);
			}
		}

		private void OpenKTPlay(object obj)
		{
			// Clicks are ignored while the main menu plane generator exists and disallows
			// scrolling.
			if (NewMainMenuPlaneGenerator.Instance != null && !NewMainMenuPlaneGenerator.Instance.scrollAllowed)
			{
				return;
			}

			KTPlaySDK.Show();
		}
	}
}
