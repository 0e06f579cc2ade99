/*
 * Dev game mode on top of challenge mode that lazily borrows the Moon challenge data and offers
 * 100 of every part type. Saving, starting, finishing and mission UI hooks do nothing. The level
 * is loaded additively as scene "Day_" plus ChallengeId, and clicking the level-ended splash
 * restarts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RC.Currency;
using RC.UI;
using RC.RoverPart;
using RC.DataItem;
using static RC.CoreData;
namespace RC
{
	/// <summary>
	/// Logic for dev mode
	/// </summary>
	public class GameModeDev : GameModeChallenges
	{
		/// <summary>
		/// Fills challengeData and data on first read, since init here leaves them unset. Data
		/// returns this same object.
		/// </summary>
		public override ChallengeData ChallengeData
		{
			get
			{
				if (challengeData == null)
				{
					challengeData = GameModes.Moon.ChallengeData;
					data = challengeData;
				}
				return challengeData;
			}
		}

		public override GameMode.IDataOfGameMode Data
		{
			get { return ChallengeData; }
		}

		protected override void init()
		{
			id = GameModeId.Dev;
			savable = false;
		}
		/// <summary>
		/// Hides the mass indicator. Dictionary.Add throws ArgumentException if one part type is
		/// listed under two categories.
		/// </summary>
		public override Dictionary<CoreDataShop.PartType,int> InitPartBtn ()
		{
			GameMode.Instance.RoverMassIndicator.gameObject.SetActive(false);

			Dictionary<CoreDataShop.PartType, int> dictPartCount = new Dictionary<CoreDataShop.PartType, int>();
			foreach (KeyValuePair<CoreDataShop.PartCategory, List<CoreDataShop.PartType>> pair in GamePartData.AllParts)
			{
				foreach (CoreDataShop.PartType partType in pair.Value)
				{
					dictPartCount.Add(partType, 100);
				}
			}
			return dictPartCount;
		}

		UnityEngine.Coroutine coroutineForSaveConstructionZone = null;	
		/// <summary>
		/// Empty, so no construction zone state is kept; the call in InitConstructionZone does
		/// nothing.
		/// </summary>
		public override void SaveConstructionZone(PartSlot[,] constructionZoneGM, PartSlot a = null)
		{
		}


		IEnumerator saveConstructionZone(PartSlot[,] constructionZoneGM)
		{
			yield return new UnityEngine.WaitForSeconds(1.0f);
				
		}

		public override void InitConstructionZone(PartSlot[,] constructionZoneGM, Action<PartSlot> slotWasUpdated)
		{
			base.InitConstructionZone(constructionZoneGM,slotWasUpdated);
            SaveConstructionZone(constructionZoneGM);
		}

		public override void StartGame()
		{
		}

		public override void Finish() {}

		public override UnityEngine.AsyncOperation LoadLevel()
		{
			// Example: ChallengeId 5 loads scene "Day_5" added to the open scenes rather than
			// replacing them.
			return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Day_" + ChallengeId, UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}

		public override void ChallengeMissionOnDisable() {}

		public override void ChallengeMissionOnEnable() {}

		public override void ChallengeMissionUpdate() {}

		public override void SplashLevelEnded_Click()
		{
			CoreData.gameState = CoreData.GameState.restart;
		}
	}
}
