/*
 * Represents one menu page placed in world space, along with the inspector flags that
 * PageController reads. Awake takes the start point from pageStart and installs default callbacks
 * that only log. The camera helpers move a transform's x and y to a page position and keep its z.
 */
using System;
using DG.Tweening;
using RC.UI;
using UnityEngine;
using Pools = RC.UI.Pools;

namespace RC2
{
	[AddComponentMenu("RC2/Page")]
	public class Page : MonoBehaviour
	{
		[SerializeField]
		private bool lockBack = false;
		public bool LockBack
		{
			get { return lockBack; }
		}

		[SerializeField]
		private bool canShowOffers = false;
		public bool CanShowOffers
		{
			get { return canShowOffers; }
		}

		[SerializeField]
		private bool updatePositionOnAction = false;
		public bool UpdatePositionOnAction
		{
			get { return updatePositionOnAction; }
		}

		[SerializeField]
		private bool forceCameraComesInPage = false;
		public bool ForceCameraComesInPage
		{
			get { return forceCameraComesInPage; }
		}

		/// <summary>
		/// Awake copies its world position into PagePosition. If it is missing, an error is logged
		/// and PagePosition stays zero.
		/// </summary>
		[SerializeField]
		private Transform pageStart;
		public Pages.Id PageId { get; set; }

		public Vector3 Position
		{
			get { return transform.position; }
		}

		public Vector3 PagePosition { get; private set; }

		[SerializeField]
		private ButtonLocker[] buttonLockers;
		/// <summary>
		/// PageController calls these on transitions. The private setters leave only the logging
		/// defaults from Awake.
		/// </summary>
		public Action OnGoOutStart { get; private set; }
		public Action OnComeInEnd { get; private set; }

		private void Awake()
		{
			if (pageStart == null)
			{
				Debug.LogErrorFormat("Page. ((5f3d80-9af59): Page '{0}' not have pageStart", PageId);
			}
			else
			{
				PagePosition = pageStart.position;
			}

			OnGoOutStart = () => { Debug.LogFormat("Page. ((5f3d80-8e1f17): Page '{0}' OnGoOutStart - default", PageId); };
			OnComeInEnd = () => { Debug.LogFormat("Page. ((5f3d80-75f2a8): Page '{0}' OnComeInEnd - default", PageId); };
		}

		public void CameraComesToPageStart()
		{
			SetPagePosition(Camera.main.transform, PagePosition);
		}

		public void CameraGoOutFromePage()
		{
			SplashController splashController = SplashController.Instance;
			// Pushes the camera one screen width to the right, but only while a splash is on top.
			if (splashController != null && splashController.GetTopSplash() != null)
			{
				SetPagePosition(Camera.main.transform, PagePosition + new Vector3(CameraConfig.ScreenWidthPerUnits, 0, 0));
			}
		}

		public static void SetPagePosition(Transform transform, Vector3 pos)
		{
			// Copies only x and y, so the camera keeps its depth.
			Vector3 p = transform.position;
			p.x = pos.x;
			p.y = pos.y;
			transform.position = p;
		}
	}
}
