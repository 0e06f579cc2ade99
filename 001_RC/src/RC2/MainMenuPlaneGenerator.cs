/*
 * Builds the main-menu row of tappable panels on top of PlaneGenerator. A list of InfoOfPlane
 * entries, sorted by Position, sets how many panels exist, and setContentOfPlane copies the entry
 * at each index onto the panel at that index. Before generation, the tournament entry is added
 * once the player's level reaches its unlock level, and the Christmas-event entry follows whether
 * that event is active; the page's come-in and go-out callbacks are wired to Open and Close. Open
 * hides the panels, waits, reveals them one by one, then animates any entries queued meanwhile,
 * sliding later panels right. While the event timer runs, Update refreshes the event panel's
 * countdown about once a second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using RC;
using RC.Level;
using RC.MiniGame;
using RC.UI;
using UnityEngine;

namespace RC2
{
    /// <summary>
    /// One menu panel. Its item's click is forwarded to the action given in SetContent.
    /// </summary>
    [AddComponentMenu("RC2/MainMenu/MainMenuPlane")]
    public class MainMenuPlane : RC2StandartPlane
    {

        [Header("MainMenuPlane")]
        [SerializeField]
        private ShadowTextMesh titleText;

        [SerializeField]
        public ShadowTextMesh InfoText;

        private Action onClick;

        public override float Width
        {
            get { return 5.3f; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Subscribing on enable and removing on disable keeps a hidden panel from reacting and
            // stops handlers from piling up across re-enables.
            item.OnClick += click;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            item.OnClick -= click;
        }

        /// <summary>
        /// The GameObject name is also set to the game name, so the error log in open() identifies
        /// the failing panel. The contour colour goes to each shadow mesh and the gradient colour
        /// to each main mesh's second colour.
        /// </summary>
        public void SetContent(string nameOfGame, string spriteName, Color textСontourColor, Color textGradientColor, Action onClick)
        {
            name = nameOfGame;
            backgroundSprite.SetSprite(spriteName);

            titleText.ShadowMesh.color = textСontourColor;
            titleText.MainMesh.color2 = textGradientColor;

            InfoText.ShadowMesh.color = textСontourColor;
            InfoText.MainMesh.color2 = textGradientColor;

            this.onClick = onClick;

            titleText.setText(nameOfGame);
        }

        public void SetInfoText(string info)
        {
            // A null Info clears any earlier text instead of leaving it on the panel.
            if (info == null)
                InfoText.setText(string.Empty);
            else
                InfoText.setText(info);
        }

        private void click()
        {
            // The stored action runs 0.1 seconds after the click, through RC2Utill, not at once.
            RC2Utill.WaitAndInvokeAction(this, .1f, this.onClick);
        }
    }

    public class MainMenuPlaneGenerator : PlaneGenerator<MainMenuPlane>
    {



        [Header("MainMenuPlaneGenerator")]
        [SerializeField]
        private Page page;

        [Header("Configure of animations")]
        [SerializeField]
        private float startPauseTime;

        /// <summary>
        /// Пауза между плашками
        /// </summary>
        [SerializeField]
        private float intervalTime;

        [SerializeField]
        private GameObject xmasLogo;

        /// <summary>
        /// preGenerationInitialize also assigns this field directly, so Instance returns the
        /// generator that last ran generation.
        /// </summary>
        private static MainMenuPlaneGenerator _instance;
        public static MainMenuPlaneGenerator Instance
        {
            get { return RC2Utill.GetInstance<MainMenuPlaneGenerator>(ref _instance); }
        }

        /// <summary>
        /// Panel currently showing the event entry. setContentOfPlane sets it and
        /// updateInfoOfButtos clears it, so countdown updates pause until panels are filled again.
        /// </summary>
        private MainMenuPlane specialEventPlane;

        /// <summary>
        /// Accumulated frame time. At 1 or more, the countdown refreshes and 1 is subtracted, so
        /// the remainder carries over. For example, 0.98 + 0.05 gives 1.03, the next frame
        /// refreshes, and 0.03 is left.
        /// </summary>
        private float realTime;

        private bool updateTimer;

        private bool isOpening;
        private bool isClosing;
        private bool isNewPlaneOpening;
        /// <summary>
        /// Static so the scroll position outlives this instance; saveScrollPosition receives the
        /// value and a setter that writes it back.
        /// </summary>
        private static float oldScollPosition = 0;
        /// <summary>
        /// Positions here are 0, 1, 4 and 5, with tournament at 3 and the event at -1. After
        /// sorting, the event comes first and Tournaments sits between Challenges and Trophies.
        /// </summary>
        private readonly List<InfoOfPlane> infoOfButtos = new List<InfoOfPlane>()
        {
            new InfoOfPlane()
            {
                NameOfGame = "Planets",
                SpriteName = "background_expeditions",
                TextСontourColor = 0xA60600,
                TextGradientColor = 0xFFDCD4,
                OnClick = () =>
                {
                    PageController.MoveToPageFunc(Pages.Instance.PlayMenu);
                },
                Position = 0,
            },
            new InfoOfPlane()
            {
                NameOfGame = "Challenges",
                SpriteName = "background_challenges",
                TextСontourColor = 0x991111,
                TextGradientColor = 0xFFF9EC,
                OnClick = () =>
                {
                    PageController.MoveToPageFunc(Pages.Instance.TiersOfChallengesMenu);
                },
                Position = 1,
            },
            new InfoOfPlane()
            {
                NameOfGame = "Trophies",
                SpriteName = "background_trophy",
                TextСontourColor = 0x002557,
                TextGradientColor = 0xDFFFFF,
                OnClick = () =>
                {
                    PageController.MoveToPageFunc(Pages.Instance.TrophyMenu);
                },
                Position = 4,
            },
            new InfoOfPlane()
            {
                NameOfGame = "Minigames",
                SpriteName = "background_minigames",
                TextСontourColor = 0x2B0358,
                TextGradientColor = 0xEDD6FF,
                OnClick = () =>
                {
                    PageController.MoveToPageFunc(RC2.Pages.Instance.MiniGamesRoulette);
                },
                Position = 5,
            },
        };

        /// <summary>
        /// These shared entries are found by reference, since InfoOfPlane does not override Equals,
        /// so Contains and Remove match only these exact objects.
        /// </summary>
        private static InfoOfPlane tournamentPlane = new InfoOfPlane()
        {
            NameOfGame = "Tournaments",
            SpriteName = "background_tournaments",
            TextСontourColor = 0x002B8C,
            TextGradientColor = 0xC4E6FA,
            OnClick = () =>
            {
                PageController.MoveToPageFunc(Pages.Instance.TournamentsType);
            },
            Position = 3,
        };

        private static InfoOfPlane specialEventInfoOfButton = new InfoOfPlane()
            {
                NameOfGame = "Christmas\nevent",
                SpriteName = "background_xmas",
                TextСontourColor = 0x002B8C,
                TextGradientColor = 0xC4E6FA,
                OnClick = () =>
                {
                    // The click does nothing unless the event is active at that moment.
                    if (CoreData.EventActive("Xmas2016"))
                    {
                        PageController.MoveToPageFunc(Pages.Instance.XmasEvent);
                    }
                },
                Position = -1,
            };


        /// <summary>
        /// Entries added while the menu is shown wait here and are opened last-in, first-out.
        /// </summary>
        private readonly Stack<InfoOfPlane> stackToOpen = new Stack<InfoOfPlane>();

        protected override void OnEnable()
        {
            base.OnEnable();
            if (MainMenuController.Instance != null)
            {
                MainMenuController.Instance.ShowOffers();
            }

            onEnableSpecialEvent();

            // The logo follows the shop's event item, not the panel list.
            xmasLogo.SetActive(CoreDataShop.Xmas2016EventItem.IsActive);
        }

        private void Update()
        {
            if (updateTimer)
            {
                if (realTime >= 1)
                {
                    updateRealTimeLeft();
                    realTime -= 1;
                }
                else
                {
                    realTime += Time.deltaTime;
                }
            }

        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void preGenerationInitialize()
        {
            // The tournament entry needs the mode enabled, level info present, and a player level
            // at or above UserLevelUnlocked; level 5 with unlock level 5 adds it. Nothing here
            // removes it later.
            if (GameModeTournament.IsEnable && CoreDataShop.AllLevelsInfo.ContainsKey(Level.LevelName.Tournament))
            {
                var level = ExperienceManager.Level;
                var levelLockedLevelTask = CoreDataShop.AllLevelsInfo[Level.LevelName.Tournament].UserLevelUnlocked;
                if (level >= levelLockedLevelTask)
                {
                    if (!infoOfButtos.Contains(tournamentPlane))
                    {
                        infoOfButtos.Add(tournamentPlane);
                    }
                }
            }

            // The event entry is settled before updateInfoOfButtos so the sort and the panel count
            // include it.
            updateSpecialEvent();
            _instance = this;

            page.OnComeInStart = comeInThisPageStart;
            page.OnComeInEnd = comeInThisPageEnd;
            page.OnGoOutStart = Close;

            // Page dots appear only with more than three panels: 4 panels gives 4, 3 gives 0.
            numberOfDotPage = numberOfPlanes > 3 ? numberOfPlanes : 0;

            // The screen width minus the content offset on both sides: width 10 with offset 1
            // leaves 8.
            visibleAreaLength = CameraConfig.ScreenWidthPerUnits - 2 * contentOffset.transform.localPosition.x;

            saveScrollPosition(oldScollPosition, x => { oldScollPosition = x; });

            updateInfoOfButtos();
        }

        protected override void postGenerationInitialize()
        {
            // Every panel starts hidden; open() reveals them.
            for (int i = 0; i < planes.Count; i++)
            {
                planes[i].gameObject.SetActive(false);
            }
        }

        protected override void setContentOfPlane(MainMenuPlane plane, int index)
        {
            var info = infoOfButtos[index];
            plane.SetContent(
                info.NameOfGame, info.SpriteName,
                ColorPresets.HexColor(info.TextСontourColor), ColorPresets.HexColor(info.TextGradientColor), info.OnClick);
            plane.SetInfoText(info.Info);

            // The countdown is written now, not up to a second later in Update.
            if (info == specialEventInfoOfButton)
            {
                specialEventPlane = plane;
                if (updateTimer)
                {
                    updateRealTimeLeft();
                }
                else
                {
                    specialEventPlane.SetInfoText(string.Empty);
                }
            }
        }

        private IEnumerator open()
        {
            if (planes.Count == 0)
            {
                yield break;
            }

            isOpening = true;

            // Panels are hidden first only when no close is in progress.
            if (!isClosing)
            {
                foreach (var plane in planes)
                {
                    plane.gameObject.SetActive(false);
                }
            }

            yield return new WaitForSeconds(startPauseTime);

            isClosing = false;

            // With enterAndExitAnimation set, this loop is skipped and only queued new entries are
            // animated.
            if (!enterAndExitAnimation)
            {
                foreach (BasePlane plane in planes)
                {
                    plane.gameObject.SetActive(true);
                    // A panel whose OnEnter throws is logged with its name, and the remaining
                    // panels still appear.
                    try
                    {
                        plane.OnEnter();
                    }
                    catch (Exception exc)
                    {
                        Debug.LogError("MainMenuPlaneGenerator.open : " + plane.name + "\n" + exc);
                    }
                    yield return new WaitForSeconds(intervalTime);
                }
            }

            // Entries queued during the reveal are opened here, after every panel is shown.
            yield return openAllNewPlanes();

            isOpening = false;
        }

        /// <summary>
        /// If the object is inactive, the entry is added and sorted now and appears at the next
        /// generation. Otherwise it is queued, and a new opening run starts only when none is
        /// running, because a running loop drains the same stack.
        /// </summary>
        private void addInfoOfPlane(InfoOfPlane info)
        {
            if (infoOfButtos.Contains(info))
            {
                return;
            }
            if (!gameObject.activeInHierarchy)
            {
                infoOfButtos.Add(info);
                updateInfoOfButtos();
                return;
            }
            stackToOpen.Push(info);
            if (isOpening || isNewPlaneOpening)
            {
                return;
            }
            StartCoroutine(openAllNewPlanes());
        }

        private void removInfoOfPlane(InfoOfPlane info)
        {
            if (infoOfButtos.Contains(info))
            {
                infoOfButtos.Remove(info);
            }
            // This re-sorts and resets the count but does not touch panels already shown.
            updateInfoOfButtos();
        }

        private void updateInfoOfButtos()
        {
            specialEventPlane = null;
            // Sorting is ascending by Position, so smaller values sit further left;
            // specialEventPlane is cleared because indices may shift.
            infoOfButtos.Sort((x, y) => x.Position.CompareTo(y.Position));
            numberOfPlanes = infoOfButtos.Count;
        }

        /// <summary>
        /// The entry's index after sorting selects its panel, so planes must already hold that
        /// index. Each later panel is set one width left and slides to its slot: at index 1 with
        /// TotalWidth 5.5, panel 2 moves from 5.5 to 11 over 0.3 s.
        /// </summary>
        private void openNewPlane(InfoOfPlane info, float duration = 0.3f)
        {
            if (!infoOfButtos.Contains(info))
            {
                infoOfButtos.Add(info);
            }

            updateInfoOfButtos();

            var index = infoOfButtos.IndexOf(info);

            var plane = planes[index];
            plane.gameObject.SetActive(false);
            plane.OnEnter();

            for (int i = index + 1; i < planes.Count; i++)
            {
                plane = planes[i];
                plane.transform.localPosition = new Vector3(plane.TotalWidth * (i - 1), 0, 0);
                plane.transform.DOLocalMoveX(plane.TotalWidth * i, duration);
            }
        }

        /// <summary>
        /// One entry is opened per duration, so three queued entries take about 0.9 s.
        /// </summary>
        private IEnumerator openAllNewPlanes(float duration = .3f)
        {
            isNewPlaneOpening = true;
            while (stackToOpen.Count != 0)
            {
                openNewPlane(stackToOpen.Pop(), duration);
                yield return new WaitForSeconds(duration);
            }
            isNewPlaneOpening = false;
        }

        private void onEnableSpecialEvent()
        {
            CoreData.FindSpecialEvent();

            var finishSpecialEvent = CoreData.CompletedSpecialEvents.Contains("Xmas2016");

            var containsSurale = infoOfButtos.Contains(specialEventInfoOfButton);
            // The timer runs only while the event is not completed and NTP reports a usable time.
            updateTimer = !finishSpecialEvent && NTP.IsOk;
            // The entry is changed only when "not finished" disagrees with "present". Not finished
            // and absent gives true != false, so it is added; finished and present gives false !=
            // true, so it is removed.
            if (!finishSpecialEvent != containsSurale)
            {
                if (containsSurale)
                {
                    removInfoOfPlane(specialEventInfoOfButton);
                }
                else
                {
                    addInfoOfPlane(specialEventInfoOfButton);
                }
            }

            if (specialEventPlane != null)
            {
                if (updateTimer)
                {
                    updateRealTimeLeft();
                }
                else
                {

                    specialEventPlane.SetInfoText(string.Empty);
                }
            }
        }

        /// <summary>
        /// Unlike onEnableSpecialEvent, this checks whether the event is active, not whether it is
        /// completed, and it edits the list directly before generation.
        /// </summary>
        private void updateSpecialEvent()
        {
            if (CoreData.EventActive("Xmas2016"))
            {
                if (!infoOfButtos.Contains(specialEventInfoOfButton))
                {
                    infoOfButtos.Add(specialEventInfoOfButton);
                }
            }
            else
            {
                if (infoOfButtos.Contains(specialEventInfoOfButton))
                {
                    infoOfButtos.Remove(specialEventInfoOfButton);
                }
            }
        }

        /// <summary>
        /// While the shop item is active, it counts down to EndTime; before that, it counts to
        /// StartTime, with a ":" after the prefix. When time runs out, it clears the text,
        /// re-queries events and stops the timer, and the start case also shows the event offer.
        /// </summary>
        private void updateRealTimeLeft()
        {
            if (specialEventPlane == null)
            {
                return;
            }

            if (CoreDataShop.Xmas2016EventItem.IsActive)
            {
                var timeLeft = (float)(CoreDataShop.Xmas2016EventItem.EndTime - NTP.Instance.DateNow).TotalSeconds;
                if (timeLeft <= 0)
                {
                    specialEventPlane.SetInfoText(string.Empty);
                    CoreData.FindSpecialEvent();
                    updateTimer = false;
                    return;
                }
                specialEventPlane.SetInfoText(TextPresets.Get(TextPresets.EndIn) + TextFormatter.FormatTimeHhmmss(timeLeft));
            }
            else
            {
                var timeLeft = (float)(CoreDataShop.Xmas2016EventItem.StartTime - NTP.Instance.DateNow).TotalSeconds;
                if (timeLeft <= 0)
                {
                    specialEventPlane.SetInfoText(string.Empty);
                    CoreData.FindSpecialEvent();
                    RC.UI.XmasEventOffer.ShowXmasEventOffer();
                    updateTimer = false;
                    return;
                }
                specialEventPlane.SetInfoText(TextPresets.Get(TextPresets.StartIn) + ":" + TextFormatter.FormatTimeHhmmss(timeLeft));
            }

        }

        #region public API

        public void Open()
        {
            StartCoroutine(open());
        }

        /// <summary>
        /// OnExit is called on each panel from left to right.
        /// </summary>
        public void Close()
        {
            isClosing = true;
            for (int i = 0; i < planes.Count; i++)
            {
                if (!isClosing)
                {
                    break;
                }
                planes[i].OnExit();
            }
            isClosing = false;
        }

        #endregion
        #region Test

        /// <summary>
        /// Wired as the page's OnComeInStart, so entering the page shows the bars and starts the
        /// opening sequence.
        /// </summary>
        private void comeInThisPageStart()
        {
            BarController.Show(this);
            KTplayButtonController.Show(this);

            Open();
        }

        private void comeInThisPageEnd()
        {
        }
        #endregion
    }

    /// <summary>
    /// One menu entry. Its colours are stored as integers and turned into Color values by
    /// ColorPresets.HexColor in setContentOfPlane, and Info may be null.
    /// </summary>
    class InfoOfPlane
    {
        public string NameOfGame;
        public string Info;
        public string SpriteName;
        public int TextСontourColor;
        public int TextGradientColor;
        public Action OnClick;
        /// <summary>
        /// позиция кнопки (чем меньше, тем она левее)
        /// </summary>
        public int Position;
    }
}
