/*
 * Drives the daily challenge button. While the challenge timer is active, the button shows the
 * timer sprite and the remaining time as hours, minutes and seconds. Otherwise it shows the done
 * sprite and the localized daily challenge label. The state is refreshed immediately on enable and
 * then about once a second from Update. Instance comes from Awake or, before that, from a scene
 * search.
 */
using RC;
using RC.Currency;
using RC.RoverPart;
using RC.UI;
using UnityEngine;



namespace RC2
{
    public class DailyChallengeButtonController : MonoBehaviour
    {
        [SerializeField]
        Transform dailyChallengeButtonTransform;

        [SerializeField]
        SimpleBtn dailyChallengeButton;

        [SerializeField]
        tk2dTextMesh dailyChallengeText;

        readonly static int DAILY_CHALLENGE_SPRITE_DONE = 38;
        readonly static int DAILY_CHALLENGE_SPRITE_TIMER = 39;

        readonly static float UPDATE_TIME = 1.0f;

        float realTimer;

        static DailyChallengeButtonController _instance;

        public static DailyChallengeButtonController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<DailyChallengeButtonController>();
                }
                return _instance;
            }
        }

		void Awake ()
		{
			_instance = this;
		}

        void OnEnable()
        {
            updateTimerButtonState();
        }

        void Update()
        {
            // Time builds up from deltaTime. Once it reaches one second it resets to zero,
            // dropping any excess, so refreshes come slightly more than a second apart.
            if (realTimer >= UPDATE_TIME)
            {
                realTimer = 0f;

                updateTimerButtonState();
            }

            realTimer += Time.deltaTime;
        }

        void OnDisable()
        {
			
        }

        void updateTimerButtonState()
        {
            if (GameModeDailyChallenges.Timer.IsActive)
            {
                // The sprite ID is assigned only when it differs, so the button is not reset every
                // second.
                if (dailyChallengeButton.btnFirstSpriteID != DAILY_CHALLENGE_SPRITE_TIMER)
                    dailyChallengeButton.btnFirstSpriteID = DAILY_CHALLENGE_SPRITE_TIMER;

                dailyChallengeText.text = GameModeDailyChallenges.Timer.RemainingToHHMMSS();
            }
            else
            {
                if (dailyChallengeButton.btnFirstSpriteID != DAILY_CHALLENGE_SPRITE_DONE)
                    dailyChallengeButton.btnFirstSpriteID = DAILY_CHALLENGE_SPRITE_DONE;

                dailyChallengeText.text = TextPresets.Get(TextPresets.Daily_challenge);
            }
        }
    }
}
