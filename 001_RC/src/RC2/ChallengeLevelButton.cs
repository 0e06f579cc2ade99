/*
 * Shows one numbered challenge level tile in a locked, unlocking or unlocked state, and starts the
 * game for that level when it is clicked. SetContent sets the number and maps the challenge status
 * to a button state. The StatusOfLevelButton setter refreshes the icons on every assignment, but
 * only a real change undoes the old state's hooks and installs the new ones. UNLOCKING plays the
 * inherited unlock animation, whose completion switches the tile to UNLOCKED. UNLOCKED is the only
 * state that wires the press and click handlers. Disabling the tile returns it to LOCKED.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace RC2
{
	public class ChallengeLevelButton : PlaneAnimation
	{
		public enum LevelButtonStatus
		{
			LOCKED,
			UNLOCKING,
			UNLOCKED
		}

		[SerializeField]
		private tk2dBaseSprite lockIcon;

		[SerializeField]
		private tk2dBaseSprite completeIcon;

		[SerializeField]
		private tk2dBaseSprite fade;

		[SerializeField]
		private ShadowTextMesh levelText;

		[SerializeField]
		private float width;
		[SerializeField]
		private float height;
		[SerializeField]
		private tk2dUIItem item;

		public int levelId = 1;
		
		/// <summary>
		/// The default is LOCKED, because it is the first enum value.
		/// </summary>
		private LevelButtonStatus statusCache;

		private void OnDisable()
		{
			// Moving back to LOCKED removes the click handlers if the tile was UNLOCKED.
			StatusOfLevelButton = LevelButtonStatus.LOCKED;
		}

		public void SetContent(int levelId, RC.ChallengeData.ChallengeStatus status)
		{
			gameObject.SetActive(true);
			this.levelId = levelId;
			levelText.setText(levelId);
			// Every status other than LOCKED, including COMPLETED, shows as unlocked.
			switch (status)
			{
				case RC.ChallengeData.ChallengeStatus.LOCKED:
					StatusOfLevelButton = LevelButtonStatus.LOCKED;
					break;
				default:
					StatusOfLevelButton = LevelButtonStatus.UNLOCKED;
					break;
			}
			// This runs after the status is set, because the LOCKED branch hides the complete
			// icon.
			completeIcon.gameObject.SetActive(status == RC.ChallengeData.ChallengeStatus.COMPLETED);
		}

		public LevelButtonStatus StatusOfLevelButton
		{
			get { return statusCache; }
			set
			{
				switch (value)
				{
					case LevelButtonStatus.LOCKED:
						lockIcon.gameObject.SetActive(true);
						fade.gameObject.SetActive(true);
						levelText.gameObject.SetActive(false);
						completeIcon.gameObject.SetActive(false);
						break;
					case LevelButtonStatus.UNLOCKING:
						lockIcon.gameObject.SetActive(true);
						fade.gameObject.SetActive(true);
						levelText.gameObject.SetActive(true);
						break;
					case LevelButtonStatus.UNLOCKED:
						lockIcon.gameObject.SetActive(false);
						fade.gameObject.SetActive(false);
						levelText.gameObject.SetActive(true);
						break;
				}

				// The visuals above are applied even when nothing changed. The subscription work
				// below runs only on a change, so handlers are never added twice.
				if (statusCache == value)
				{
					return;
				}

				// Undoes whatever the previous state set up before the new state takes over.
				switch (statusCache)
				{
					case LevelButtonStatus.UNLOCKING:
						Reset();
						break;
					case LevelButtonStatus.UNLOCKED:
						item.OnDown -= Down;
						item.OnUp -= Up;
						item.OnClick -= clickPanel;
						break;
				}

				statusCache = value;

				switch (statusCache)
				{
					case LevelButtonStatus.UNLOCKING:
						// The handler is subscribed before Unlock starts, so the end of the
						// animation moves the tile to UNLOCKED.
						OnComplete += onCompleteUnloking;
						Unlock();
						break;
					case LevelButtonStatus.UNLOCKED:
						item.OnDown += Down;
						item.OnUp += Up;
						item.OnClick += clickPanel;
						break;
				}
			}
		}

		public float Width
		{
			get { return width; }
		}

		public float Height
		{
			get { return height; }
		}

		private void clickPanel()
		{
			// Selects the challenge game mode with this tile's level id and requests the game
			// scene. It then stores a fresh LevelParam, with level 1 and zeroed records, as the
			// current level.
			RC.CoreData.gameMode = ChallengeTierGenerator.Instance.GameMode;

			((RC.CoreData.gameMode as RC.GameModeChallenges)).ChallengeId = levelId;

			SceneSwitcher.SwitchToScene(SceneSwitcher.Scene.Game, this);
			RC.Level.LevelParam lp = new RC.Level.LevelParam();
			RC.CoreData.CurrentLevel = lp;
			lp.levelID = 1;
			lp.recordMileage = 0.0f;
			lp.recordFlightTime = 0.0f;
			lp.userLevel = 0;
		}

		private void onCompleteUnloking()
		{
			// The handler removes itself first, so it fires once per unlock.
			OnComplete -= onCompleteUnloking;
			StatusOfLevelButton = LevelButtonStatus.UNLOCKED;
		}
	}
}
