/*
 * Loads the current level when the scene wakes, but only if a BackgroundLoader is assigned. The
 * coroutine clears CoreDataShop.LevelConfig, asks the current game mode to load the level, waits
 * for the returned operation and then initializes DOTween.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using RC.UI;
using UnityEngine;

namespace RC.Level
{
	/// <summary>
	/// отвечает за загрузку уровня 
	/// </summary>
	public class LevelManager : MonoBehaviour
	{
		[SerializeField]
		private BackgroundLoader bgLoader;

		void Awake()
		{
			if (bgLoader != null)
			{
				StartCoroutine("loadLevelContent");
			}
		}

		private IEnumerator loadLevelContent()
		{
			if (bgLoader != null)
			{
				CoreDataShop.LevelConfig = null;
			}
			
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelManager.loadLevelContent : mode " + CoreData.gameMode.Id + " start load level with ID: " + CoreData.CurrentLevel.levelID);
			AsyncOperation asyncOp = null;
			try
			{
				asyncOp = CoreData.gameMode.LoadLevel();
			}
			catch (System.Exception e)
			{
				Debug.LogError("LevelManager.loadLevelContent : Cant load level by ID: " + CoreData.CurrentLevel.levelID + " and name: " + CoreData.CurrentLevel.levelName
					+ " " + e.Message);
			}

			yield return asyncOp;
			
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("LevelManager.loadLevelContent : complete load level with ID: " + CoreData.CurrentLevel.levelID);
			
			DOTween.Init();

			yield break;
		}
	}
}
