/*
 * One event level button. SetContent looks up its level by index in the event's tables, marks it
 * done when that level's status is COMPLETED, and shows its reward. Input handlers are attached
 * only while the button is not done and has a valid level id, and they are detached on disable. A
 * press scales it up to 1.1 and a release scales it back. A click loads this level, reward and
 * index into the special-event game mode and switches to the game scene.
 */
using DG.Tweening;
using RC;
using RC.Level;
using UnityEngine;

public class XmasLevel : MonoBehaviour
{
	[SerializeField]
	private tk2dUIItem item;

	[SerializeField]
	private GameObject completeIcon;

	[SerializeField]
	private ShadowTextMesh text;

	[SerializeField]
	private Transform animationObject;

	private bool isUsed;

	private int reward;

	private int levelId = -1;

	private int levelIndex = -1;

	private bool buttonEnableCache;

	private DG.Tweening.Tween animationTweenCache;

	private bool buttonEnable
	{
		get
		{
			return buttonEnableCache;
		}
		set
		{
			// The equality check keeps the handlers from being added or removed twice when the
			// same value is set again.
			if (buttonEnableCache != value)
			{
				buttonEnableCache = value;
				if (value)
				{
					item.OnUp += onUp;
					item.OnDown += onDown;
					item.OnClick += onClick;
				}
				else
				{
					item.OnUp -= onUp;
					item.OnDown -= onDown;
					item.OnClick -= onClick;
				}
			}
		}
	}

	private DG.Tweening.Tween animationTween
	{
		set
		{
			DOEAnimation.SetTween(ref animationTweenCache, value);
		}
	}

	private void OnEnable()
	{
		UpdateView();
	}

	private void OnDisable()
	{
		buttonEnable = false;
	}

	public void SetContent(int reward, int index)
	{
		if (index >= 0)
		{
			isUsed = (RC.GameModeSpecialEvent.LevelsStatus[index] == RC.ChallengeData.ChallengeStatus.COMPLETED);
			levelId = RC.GameModeSpecialEvent.LEVELS_ID[index];
		}
		else
		{
			// A negative index means no level, so the button shows as completed and its handlers
			// are never attached.
			isUsed = true;
			levelId = -1;
		}
		levelIndex = index;
		this.reward = reward;
		UpdateView();
	}

	public void UpdateView()
	{
		completeIcon.SetActive(isUsed);
		text.setText("+" + reward);
		buttonEnable = (!isUsed && levelId >= 0);
	}

	private void onDown()
	{
		// Resets to scale 1 first, so every press grows from the resting size.
		animationObject.localScale = UnityEngine.Vector3.one;
		animationTween = animationObject.DOScale(1.1f, 0.1f);
	}

	private void onUp()
	{
		animationTween = animationObject.DOScale(1f, 0.1f);
	}

	private void onClick()
	{
		RC.GameModeSpecialEvent specialEvent = CoreData.GameModes.SpecialEvent;
		specialEvent.levelId = levelId;
		specialEvent.levelIndex = levelIndex;
		specialEvent.levelReward = reward;
		CoreData.gameMode = specialEvent;
		SceneSwitcher.SwitchToScene(SceneSwitcher.Scene.Game, this);
		LevelParam levelParam = new LevelParam();
		CoreData.CurrentLevel = levelParam;
		levelParam.levelID = 1;
		levelParam.recordMileage = 0f;
		levelParam.recordFlightTime = 0f;
		levelParam.userLevel = 0;
	}
}
