/*
 * Builds and runs the rover build screen: a 5×10 grid of slot buttons, a horizontal tray of part
 * buttons after the static service buttons, and drag and drop between them. Pressing a tray button
 * takes a part from the rover model, and pressing a grid slot lifts its part out. Each LateUpdate,
 * the dragged object follows the pointer, and on mouse release it raycasts to a slot and asks the
 * model to paste. Slot contents change through roverDataModel, whose PartSlotWasUpdated and
 * PartWasUsed events redraw slots and tray counts here. StartAction must run before any press
 * handler, since the handlers index the grid and partButtons that it fills; wasScale keeps the
 * zoom applied at most once.
 */
using RC;
using RC.DataItem;
using RC.RoverPart;
using RC.SDK;
using RC.SDK.AdNetwork;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RC.UI
{
  public sealed class BuildAreaUIView : MonoBehaviour
  {
    private const float overFingOffset = 30f;
    private const float serviceButtonsXOffset = 0.4f;
    private const float dndPartMoveZ = -6f;
    private const float constructionZoneOffeset = 1.2f;
    private const float returnPartTime = 0.3f;
    private const float rayDistance = 100f;
    [SerializeField]
    private Transform partsZoneTr;
    [SerializeField]
    private Transform carContainerTr;
    [SerializeField]
    private Transform constructionZoneTr;
    [SerializeField]
    private Transform arrowRed;
    [SerializeField]
    private UpgradeMenuSplash upgradeMenuSplash;
    [SerializeField]
    private Hero heroIcon;
    [SerializeField]
    private PartDnd dndObject;
    [SerializeField]
    private PartDnd dndFlightObject;
    [SerializeField]
    private SimpleBtn[] staticServiceBtns;
    [SerializeField]
    private BtnPart btnPartPref;
    [SerializeField]
    private BtnPartSlot btnPartSlotPref;
    [SerializeField]
    private tk2dCameraAnchor partZoneControllerAnchor;
    [SerializeField]
    private tk2dUIScrollableArea scrollablePartZoneController;
    [SerializeField]
    private Transform trScrollingContentOffset;
    [SerializeField]
    private Transform tutorialSpriteUpdPosition;
    [SerializeField]
    private Transform tutorialSpriteDnDPosition;
    [SerializeField]
    private BoxCollider scrollAreaCollider;
    [SerializeField]
    public RoverDataModel roverDataModel;
    [SerializeField]
    private UIProgressBar roverMassIndicator;
    [SerializeField]
    private CenterOfMassAxis centerOfMassX;
    [SerializeField]
    private CenterOfMassAxis centerOfMassY;
    /// <summary>
    /// Tray length in world units. changePartZonePosition sets it to the unzoomed length and
    /// updatePartZone then multiplies it by the zoom factor, so updatePartZone must follow a fresh
    /// reset or the factor compounds.
    /// </summary>
    private float partZoneLength;
    /// <summary>
    /// Starting x of the scroll content offset, captured in Awake so updatePartZone sets the offset
    /// absolutely instead of adding to it on every relayout.
    /// </summary>
    private float trScrollingContentOffsetLocalPositionX;
    private int constrZoneHeight;
    private int constrZoneWidth;
    /// <summary>
    /// Indexed [row, column]; generateCoustructionZone raises y with the row index, so row 0 is the
    /// bottom row.
    /// </summary>
    private BtnPartSlot[,] constructionZoneView = new BtnPartSlot[5, 10];
    /// <summary>
    /// Tracks whether ZOOM_0_1 is currently added to the grid and tray scale, so
    /// scaleConstructionZone adds or removes it once.
    /// </summary>
    private bool wasScale;
    /// <summary>
    /// True while a part follows the pointer; set by the two press handlers and cleared first thing
    /// in dndDrop.
    /// </summary>
    private bool dnd;
    private RaycastHit hit;
    /// <summary>
    /// Set when the tray is fed by the player's inventory dictionary itself; it decides where
    /// counts come from and whether UserPartsChanged is subscribed.
    /// </summary>
    private bool canUseUserParts;
    /// <summary>
    /// The dictionary passed to partButtonInstantiate; it may be the very GamePartData.UserParts
    /// instance.
    /// </summary>
    private Dictionary<CoreDataShop.PartType, int> missionParts;
    /// <summary>
    /// Slot a dragged part was lifted from, or null when the drag started at the tray; dndDrop uses
    /// it to put a cabin back.
    /// </summary>
    private BtnPartSlot tmpPartSlot;
    private bool wasStarted;
    /// <summary>
    /// The four tween caches are read and written only through the properties below.
    /// </summary>
    private Tweener dndFlightObjectMotionTweenerCache;
    private Tweener dndFlightObjectRotationTweenerCache;
    private Tweener dndObjectMotionTweenerCache;
    private Tweener dndObjectRotationTweenerCache;
    /// <summary>
    /// One tray button per part type; Dictionary.Add throws on a duplicate type, so StartAction
    /// clears it before rebuilding.
    /// </summary>
    private Dictionary<CoreDataShop.PartType, BtnPart> partButtons = new Dictionary<CoreDataShop.PartType, BtnPart>();
    private Vector3 centerOfMassCache = new Vector3();

    /// <summary>
    /// The pointer in screen pixels raised by 30 pixels, so drag placement and drop raycasts use a
    /// point above the touch; a pointer at (200, 100) gives (200, 130, 0).
    /// </summary>
    public static Vector3 GetMousePosition
    {
      get
      {
        return Input.mousePosition + new Vector3(0.0f, 30f, 0.0f);
      }
    }

    public bool WasStarted
    {
      get
      {
        return wasStarted;
      }
    }

    /// <summary>
    /// The setter kills the running tween before storing the new one, so two motions never fight
    /// over one object; Kill(false) stops without jumping to the end, so its OnComplete does not
    /// run.
    /// </summary>
    private Tweener dndFlightObjectMotionTweener
    {
      get
      {
        return dndFlightObjectMotionTweenerCache;
      }
      set
      {
        if (dndFlightObjectMotionTweenerCache != null)
          dndFlightObjectMotionTweenerCache.Kill(false);
        dndFlightObjectMotionTweenerCache = value;
      }
    }

    private Tweener dndFlightObjectRotationTweener
    {
      get
      {
        return dndFlightObjectRotationTweenerCache;
      }
      set
      {
        if (dndFlightObjectRotationTweenerCache != null)
          dndFlightObjectRotationTweenerCache.Kill(false);
        dndFlightObjectRotationTweenerCache = value;
      }
    }

    private Tweener dndObjectMotionTweener
    {
      get
      {
        return dndObjectMotionTweenerCache;
      }
      set
      {
        if (dndObjectMotionTweenerCache != null)
          dndObjectMotionTweenerCache.Kill(false);
        dndObjectMotionTweenerCache = value;
      }
    }

    private Tweener dndObjectRotationTweener
    {
      get
      {
        return dndObjectRotationTweenerCache;
      }
      set
      {
        if (dndObjectRotationTweenerCache != null)
          dndObjectRotationTweenerCache.Kill(false);
        dndObjectRotationTweenerCache = value;
      }
    }

    /// <summary>
    /// Assigning also moves both axis arrows, so the indicator tracks the stored value without a
    /// separate call.
    /// </summary>
    private Vector3 centerOfMass
    {
      get
      {
        return centerOfMassCache;
      }
      set
      {
        centerOfMassCache = value;
        centerOfMassX.ArrowPosition = centerOfMassCache.x;
        centerOfMassY.ArrowPosition = centerOfMassCache.y;
      }
    }

    private void Awake()
    {
      // Resets the global DOTween time scale so the 0.3 second return tweens run at normal speed.
      DOTween.timeScale = 1f;
      upgradeMenuSplash.DisableMenu();
      trScrollingContentOffsetLocalPositionX = trScrollingContentOffset.localPosition.x;
      // Grid size is set here, before any loop in OnDisable, GetMatrixOfPartPositions or
      // generateCoustructionZone reads it.
      constrZoneHeight = 5;
      constrZoneWidth = 10;
      // Both drag objects become children of the construction zone, so they take its zoomed scale.
      dndObject.elementTransform.parent = constructionZoneTr;
      dndFlightObject.elementTransform.parent = constructionZoneTr;
    }

    private void OnEnable()
    {
      // On the first enable this flag is still false; partButtonInstantiate subscribes later,
      // after removing any earlier subscription.
      if (canUseUserParts)
        GamePartData.UserPartsChanged += new Action<CoreDataShop.PartType>(userPartChanged);
      roverDataModel.PartSlotWasUpdated += new Action<PartSlot>(slotWasUpdated);
      roverDataModel.PartWasUsed += new Action<CoreDataShop.PartType>(updateUsingParts);
      CoreDataShop.NewEquipmentIsActive += new Action<CoreDataShop.EquipmentPackType, int>(userEquipmentChanged);
      tk2dUIManager.Instance.OnAnyPress += new Action(onAnyPressed);
      MobMediationSDK.OnAdVideoFinished += new MobMediationSDK.AdVideoFinished(AdInterstitialFinished);
    }

    private void Start()
    {
      // An available video-zone interstitial is requested before the screen is built.
      if (MobMediationSDK.IsInterstitialAvalible(MobMediationManager.ADZones.video))
        MobMediationSDK.ShowInterstitial(MobMediationManager.ADZones.video, "InBuildArea", false);
      StartAction();
    }

    /// <summary>
    /// Safe to call again: it undoes the zoom first, so new slots are laid out at base scale and
    /// generateCoustructionZone zooms them once. Old buttons are destroyed, and the grid array is
    /// overwritten in place.
    /// </summary>
    public void StartAction()
    {
      scaleConstructionZone(false);
      foreach (BtnPart btnPart in partButtons.Values)
      {
        if (btnPart != null && btnPart.gameObject != null)
          Object.Destroy(btnPart.gameObject);
      }
      partButtons.Clear();
      foreach (BtnPartSlot btnPartSlot in constructionZoneView)
      {
        if (btnPartSlot != null && btnPartSlot.gameObject != null)
          Object.Destroy(btnPartSlot.gameObject);
      }
      generateCoustructionZone();
      partButtonInstantiate(CoreData.gameMode.InitPartBtn());
      wasStarted = true;
    }

    private void LateUpdate()
    {
      // Runs after Update each frame, so the drag follows pointer and touch state already read
      // this frame.
      dragAndDropPart();
    }

    /// <summary>
    /// Removes every handler added in OnEnable and by button creation; the tk2dUIManager instance
    /// is checked for null before its handler is removed.
    /// </summary>
    private void OnDisable()
    {
      foreach (KeyValuePair<CoreDataShop.PartType, BtnPart> keyValuePair in partButtons)
      {
        if (keyValuePair.Value != null)
        {
          keyValuePair.Value.isDown -= new Action<BtnPart>(dndOnElementBtn);
          keyValuePair.Value.isClick -= new Action<BtnPart>(clickOnElementBtn);
        }
      }
      for (int index1 = 0; index1 < constrZoneHeight; ++index1)
      {
        for (int index2 = 0; index2 < constrZoneWidth; ++index2)
        {
          if (constructionZoneView[index1, index2] != null)
          {
            constructionZoneView[index1, index2].isDown -= new Action<BtnPartSlot>(clickDownOnSlotBtn);
            constructionZoneView[index1, index2].isClick -= new Action<BtnPartSlot>(clickClickOnSlotBtn);
          }
        }
      }
      if (canUseUserParts)
        GamePartData.UserPartsChanged -= new Action<CoreDataShop.PartType>(userPartChanged);
      roverDataModel.PartSlotWasUpdated -= new Action<PartSlot>(slotWasUpdated);
      roverDataModel.PartWasUsed -= new Action<CoreDataShop.PartType>(updateUsingParts);
      CoreDataShop.NewEquipmentIsActive -= new Action<CoreDataShop.EquipmentPackType, int>(userEquipmentChanged);
      if (tk2dUIManager.Instance != null)
        tk2dUIManager.Instance.OnAnyPress -= new Action(onAnyPressed);
      MobMediationSDK.OnAdVideoFinished -= new MobMediationSDK.AdVideoFinished(AdInterstitialFinished);
    }

    /// <summary>
    /// Passes the cell pitch (size plus border) on each axis to the model, whose returned vector
    /// goes through the centerOfMass setter to move the arrows.
    /// </summary>
    public void UpdateCenterOfMass()
    {
      centerOfMass = roverDataModel.UpdateCenterOfMass(btnPartSlotPref.Width + btnPartSlotPref.Border, btnPartSlotPref.Height + btnPartSlotPref.Border);
    }

    public void SetArrowToPartButton(CoreDataShop.PartType partType)
    {
      // Nothing happens when the type has no tray button.
      if (!partButtons.ContainsKey(partType))
        return;
      // The arrow sits 1.7 units above the button and 0.1 lower in z.
      arrowRed.position = partButtons[partType].transform.position + new Vector3(0.0f, 1.7f, -0.1f);
      arrowRed.gameObject.SetActive(true);
    }

    /// <summary>
    /// Undoes the zoom first and leaves it undone, so positions are at base scale;
    /// MatrixOfPartPosNoScaling returns them at the current scale, zoomed or not. Both read every
    /// cell, so the grid must already be built.
    /// </summary>
    public Vector3[,] GetMatrixOfPartPositions()
    {
      scaleConstructionZone(false);
      Vector3[,] vector3Array = new Vector3[constrZoneHeight, constrZoneWidth];
      for (int index1 = 0; index1 < constrZoneHeight; ++index1)
      {
        for (int index2 = 0; index2 < constrZoneWidth; ++index2)
          vector3Array[index1, index2] = constructionZoneView[index1, index2].elementTransform.position;
      }
      return vector3Array;
    }

    public Vector3[,] MatrixOfPartPosNoScaling()
    {
      Vector3[,] vector3Array = new Vector3[constrZoneHeight, constrZoneWidth];
      for (int index1 = 0; index1 < constrZoneHeight; ++index1)
      {
        for (int index2 = 0; index2 < constrZoneWidth; ++index2)
          vector3Array[index1, index2] = constructionZoneView[index1, index2].elementTransform.position;
      }
      return vector3Array;
    }

    private void AdInterstitialFinished(MobMediationSDK.AdType adType)
    {
      // Only interstitials count, and only while the no-ads text option is on.
      if (adType != MobMediationSDK.AdType.Interstitial || !CoreDataOptions.noADSTextEnabled)
        return;
      ++CoreDataSocial.AdOfferWhenIterator;
      // With AdOfferWhen at 3, the offer splash opens on the 3rd, 6th, 9th counted ad, since the
      // counter resets to 0 each time.
      if (CoreDataSocial.AdOfferWhenIterator < CoreDataSocial.AdOfferWhen)
        return;
      CoreDataSocial.AdOfferWhenIterator = 0;
      SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.StopADSOffer);
    }

    private void updateUsingParts(CoreDataShop.PartType partType)
    {
      if (!partButtons.ContainsKey(partType))
        return;
      // Shown count is available minus used: with 4 owned and 1 on the rover, the button shows 3.
      partButtons[partType].countOfParts = (canUseUserParts ? GamePartData.GetCountOfPart(partType) : missionParts[partType]) - roverDataModel.GetCountOfUsedPart(partType);
    }

    private void userEquipmentChanged(CoreDataShop.EquipmentPackType type, int equipmentID)
    {
      if (heroIcon == null)
        return;
      heroIcon.UpdateSprite();
    }

    private void slotWasUpdated(PartSlot slot)
    {
      // PosI and PosJ index the grid as row and column.
      BtnPartSlot partSlot = constructionZoneView[slot.PosI, slot.PosJ];
      if (partSlot == null)
        return;
      // None and Locked both clear the cell; Locked also tints its background red.
      if (slot.CurrentPartType == CoreDataShop.PartType.None || slot.CurrentPartType == CoreDataShop.PartType.Locked)
      {
        // Clearing a cabin cell hides the hero icon.
        if (partSlot.CurrentPartType == CoreDataShop.PartType.cabin && heroIcon != null)
          heroIcon.gameObject.SetActive(false);
        partSlot.ClearType();
        if (slot.CurrentPartType != CoreDataShop.PartType.Locked)
          return;
        constructionZoneView[slot.PosI, slot.PosJ].bgIcon.color = Color.red;
      }
      else
      {
        partSlot.SetType(slot.CurrentPartType, slot.GetRotatePosition, !slot.ImageHidden);
        // The code treats a cabin as a pair of cells in one row: the icon is shown only when this
        // cell and its left neighbour both hold a cabin, so a cabin in column 0 returns here.
        if (slot.CurrentPartType != CoreDataShop.PartType.cabin || slot.PosJ - 1 < 0 || (constructionZoneView[slot.PosI, slot.PosJ - 1].CurrentPartType != CoreDataShop.PartType.cabin || heroIcon == null))
          return;
        heroIcon.gameObject.SetActive(true);
        heroIcon.SetCocpitSprite(constructionZoneView[slot.PosI, slot.PosJ - 1].Icon);
        // For a cabin in (2, 4) with its pair in (2, 3), the icon is parented to (2, 3) and placed
        // at that slot's position plus (0.64, 0.65, -0.47).
        heroIcon.transform.parent = constructionZoneView[slot.PosI, slot.PosJ - 1].transform;
        heroIcon.transform.position = constructionZoneView[slot.PosI, slot.PosJ - 1].transform.position + new Vector3(0.64f, 0.65f, -0.47f);
      }
    }

    private void UpdateAllSlots()
    {
      for (int index1 = 0; index1 < constrZoneHeight; ++index1)
      {
        for (int index2 = 0; index2 < constrZoneWidth; ++index2)
        {
        }
      }
    }

    private void userPartChanged(CoreDataShop.PartType partType)
    {
      // Reached only through UserPartsChanged, which is subscribed only when canUseUserParts is
      // set.
      updatePartBtn(partType);
    }

    private void roverCenterOfMassChanged(Vector3 centerOfMass)
    {
    }

    private void clickOnElementBtn(BtnPart btnPart)
    {
      // The menu opens only when the game mode allows it and the player owns at least one of the
      // part; the UserParts indexer is read before the ContainsKey check.
      if (!CoreData.gameMode.CanUseUpgradeMenu)
        return;
      CoreDataShop.PartType key = btnPart.CurrentPartType;
      if (GamePartData.UserParts[key] == 0 || !partButtons.ContainsKey(key))
        return;
      tk2dCamera uiCamera = Camera.main.GetComponent<tk2dCamera>();
      Transform cameraTransform = uiCamera.transform;
      Transform buttonTransform = btnPart.transform;
      Rect screenExtents = uiCamera.ScreenExtents;
      // rightLimit and leftLimit are the right and left world x limits for the button. Between
      // them, a menu centred on the button fits on screen with its border. The tray is shifted just
      // enough to bring the button inside that range.
      float rightLimit = cameraTransform.position.x + screenExtents.width / 2f - upgradeMenuSplash.Width / 2f - upgradeMenuSplash.Border;
      float leftLimit = cameraTransform.position.x - screenExtents.width / 2f + upgradeMenuSplash.Width / 2f + upgradeMenuSplash.Border;
      // With camera x 0, extents width 20, menu width 6 and border 0.5, rightLimit is 10 - 3 - 0.5
      // = 6.5, so a button at x 8 moves the tray by -1.5.
      if (buttonTransform.position.x < leftLimit)
        partsZoneTr.localPosition += Vector3.right * (leftLimit - buttonTransform.position.x);
      else if (buttonTransform.position.x > rightLimit)
        partsZoneTr.localPosition += Vector3.right * (rightLimit - buttonTransform.position.x);
      // The menu centre sits above the button by half the button height, the border and half the
      // menu height, so their edges meet.
      Vector2 position = buttonTransform.position + Vector3.up * (btnPart.Height / 2f + btnPart.Border + upgradeMenuSplash.Height / 2f);
      upgradeMenuSplash.InitMenu(key, position);
    }

    private void dndOnElementBtn(BtnPart btnPart)
    {
      AudioManager.PlayFx(AudioManager.ClipNameID.Click_getpart);
      // The part is taken from the model as soon as the button is pressed, before any drop.
      roverDataModel.UsePart(btnPart.CurrentPartType);
      dnd = true;
      // A null origin marks a drag from the tray, so a refused cabin drop goes back to the tray,
      // not to a slot.
      tmpPartSlot = null;
      // Tray parts start unrotated, at the button position raised 30 units on y, at z -6.
      dndObject.SetType(btnPart.CurrentPartType, 0.0f);
      dndObject.GlobalPosition = new Vector3(btnPart.elementTransform.position.x, btnPart.elementTransform.position.y + 30f, -6f);
      dndObject.Show();
      if (arrowRed.gameObject.activeSelf)
        arrowRed.gameObject.SetActive(false);
      // Stops a return tween still running on dndObject from a previous drop, so it does not pull
      // the new drag towards the tray.
      if (dndObjectMotionTweener != null)
        dndObjectMotionTweener.Kill(false);
      if (dndObjectRotationTweener == null)
        return;
      dndObjectRotationTweener.Kill(false);
    }

    private void clickDownOnSlotBtn(BtnPartSlot btnPartSlot)
    {
      // The model decides whether this slot's part may be lifted; when it refuses, no drag starts.
      if (!roverDataModel.CanDndThisSlot(btnPartSlot))
        return;
      AudioManager.PlayFx(AudioManager.ClipNameID.Click_getpart);
      dnd = true;
      dndObject.SetType(btnPartSlot.CurrentPartType, btnPartSlot.GetRotatePosition);
      dndObject.GlobalPosition = new Vector3(btnPartSlot.elementTransform.position.x, btnPartSlot.elementTransform.position.y + 30f, -6f);
      dndObject.Show();
      tmpPartSlot = btnPartSlot;
      // Lifting the right cell of a cabin pair records the left cell as origin, so a put-back
      // pastes from the left. The check reads the grid before ClearSlot changes it.
      if (btnPartSlot.CurrentPartType == CoreDataShop.PartType.cabin && btnPartSlot.PosJ - 1 >= 0 && constructionZoneView[btnPartSlot.PosI, btnPartSlot.PosJ - 1].CurrentPartType == CoreDataShop.PartType.cabin)
        tmpPartSlot = constructionZoneView[btnPartSlot.PosI, btnPartSlot.PosJ - 1];
      roverDataModel.ClearSlot(btnPartSlot);
    }

    private void clickClickOnSlotBtn(BtnPartSlot btnPartSlot)
    {
      // A tap that is not a drag rotates the slot's part through the model.
      roverDataModel.RotateSlot(btnPartSlot);
    }

    private void onAnyPressed()
    {
      // Only an open menu that is not itself being pressed is closed.
      if (!upgradeMenuSplash.IsActive || upgradeMenuSplash.IsPressed)
        return;
      SplashController instance = SplashController.Instance;
      SplashBase topSplash = instance.GetTopSplash();
      if (topSplash != null)
        Debug.Log("BuildAreaUIView.onAnyPressed : TopSplashName : " + topSplash.name);
      // The menu stays open while more than one splash is open, while the top splash is anything
      // but the sync screen, or while a tray button is being clicked.
      if (instance.CountOfOpenedSplases > 1 || topSplash != null && topSplash.splashName != SplashController.SplashNames.SplashSyncScreen || partButtons.Values.Any<BtnPart>(x => x.IsClicked))
        return;
      upgradeMenuSplash.DisableMenu();
      if (scrollablePartZoneController.enabled)
      {
        float visibleAreaLength = scrollablePartZoneController.VisibleAreaLength;
        float contentLength = scrollablePartZoneController.ContentLength;
        // With visible length 10 and content 16, x is clamped into [-6, 0], undoing any shift made
        // by clickOnElementBtn.
        partsZoneTr.localPosition = Vector3.right * Mathf.Clamp(partsZoneTr.localPosition.x, visibleAreaLength - contentLength, 0.0f);
      }
      else
        partsZoneTr.position = new Vector3(Camera.main.transform.position.x - partZoneLength / 2f + btnPartPref.Width / 2f, partsZoneTr.position.y, partsZoneTr.position.z);
    }

    private void partButtonInstantiate(Dictionary<CoreDataShop.PartType, int> btnForInstance)
    {
      missionParts = btnForInstance;
      // A null dictionary leaves the tray empty and unpositioned.
      if (missionParts == null)
        return;
      // A reference comparison: only the very inventory instance switches the tray to live counts,
      // and removing the handler before adding it keeps one subscription.
      if (missionParts == GamePartData.UserParts)
      {
        canUseUserParts = true;
        GamePartData.UserPartsChanged -= new Action<CoreDataShop.PartType>(userPartChanged);
        GamePartData.UserPartsChanged += new Action<CoreDataShop.PartType>(userPartChanged);
      }
      // Part buttons are indexed after the static service buttons: with 2 service buttons and 3
      // stocked parts they take indices 2, 3 and 4, and length ends at 5.
      int length = staticServiceBtns.Length;
      // Keys are copied to a list before the loop, and types with no stock are skipped unless the
      // mode asks for every button.
      foreach (CoreDataShop.PartType partType in missionParts.Keys.ToList<CoreDataShop.PartType>())
      {
        int countPart = canUseUserParts ? GamePartData.GetCountOfPart(partType) : missionParts[partType];
        if (countPart > 0 || CoreData.gameMode.InitPartBtnAnyway)
          instantiatePartBtn(partType, countPart, length++);
      }
      changePartZonePosition(length);
    }

    private void instantiatePartBtn(CoreDataShop.PartType partType, int countPart, int countBtn)
    {
      // Parts excluded by the current level still get a button, flagged through SetType.
      bool partIsExlude = CoreData.CurrentLevel.ExcludeParts.Contains(partType);
      BtnPart btnPart = Object.Instantiate<BtnPart>(btnPartPref);
      btnPart.elementTransform.parent = partsZoneTr;
      // Buttons sit one pitch (width plus border) apart along the tray's local x.
      btnPart.elementTransform.localPosition = new Vector3((btnPart.Width + btnPart.Border) * countBtn, 0.0f, 0.0f);
      btnPart.transform.localScale = ScalePresets.NORMAL;
      btnPart.SetType(partType, partIsExlude);
      btnPart.countOfParts = countPart - roverDataModel.GetCountOfUsedPart(partType);
      btnPart.isDown += new Action<BtnPart>(dndOnElementBtn);
      btnPart.isClick += new Action<BtnPart>(clickOnElementBtn);
      partButtons.Add(partType, btnPart);
    }

    private void changePartZonePosition(int countOfPart)
    {
      // Unzoomed length covers service and part buttons alike.
      partZoneLength = (btnPartPref.Width + btnPartPref.Border) * countOfPart;
      // Moves the tray left by half its zoomed length plus half a button; width 1, border 0.2,
      // zoom 0.1 and 5 buttons give -(1.2 × 1.1) × 2.5 + 0.5 = -2.8.
      partsZoneTr.localPosition = new Vector3(-((btnPartPref.Width + btnPartPref.Border) * (1f + ScalePresets.ZOOM_0_1.x)) * (countOfPart / 2f) + btnPartPref.Width / 2f, partsZoneTr.localPosition.y, partsZoneTr.localPosition.z);
      updatePartZone();
    }

    private void updatePartZone()
    {
      // Screen width in world units: 1920 pixels at 100 per metre and zoom factor 1 give 19.2.
      float screenWidthInUnits = CameraConfig.ScreenWidth / (CameraConfig.PixelsPerMeter * CameraConfig.CameraZoomFactor);
      partZoneLength = partZoneLength * (1f + ScalePresets.ZOOM_0_1.x);
      // A tray that fits the screen is shown without scrolling, and the tutorial pointers move to
      // x 6 and 4; otherwise scrolling is enabled and they sit at 8.2 and 6.
      if (partZoneLength < screenWidthInUnits)
      {
        scrollablePartZoneController.enabled = false;
        tutorialSpriteUpdPosition.transform.localPosition = new Vector3(6f, tutorialSpriteUpdPosition.transform.localPosition.y, tutorialSpriteUpdPosition.transform.localPosition.z);
        tutorialSpriteDnDPosition.transform.localPosition = new Vector3(4f, tutorialSpriteDnDPosition.transform.localPosition.y, tutorialSpriteDnDPosition.transform.localPosition.z);
      }
      else
      {
        scrollablePartZoneController.enabled = true;
        tutorialSpriteUpdPosition.transform.localPosition = new Vector3(8.2f, tutorialSpriteUpdPosition.transform.localPosition.y, tutorialSpriteUpdPosition.transform.localPosition.z);
        tutorialSpriteDnDPosition.transform.localPosition = new Vector3(6f, tutorialSpriteDnDPosition.transform.localPosition.y, tutorialSpriteDnDPosition.transform.localPosition.z);
        // buttonOffset is the zoomed half button plus border. It is removed from the visible length and
        // added to the content offset, so the first button is not clipped.
        float buttonOffset = (btnPartPref.Width / 2f + btnPartPref.Border) * (1f + ScalePresets.ZOOM_0_1.x);
        scrollablePartZoneController.VisibleAreaLength = screenWidthInUnits - buttonOffset;
        // Content is 0.1 longer than the tray, giving a small margin at the scroll end.
        scrollablePartZoneController.ContentLength = partZoneLength + 0.1f;
        partZoneControllerAnchor.AnchorPoint = tk2dBaseSprite.Anchor.LowerLeft;
        trScrollingContentOffset.localPosition = new Vector3(trScrollingContentOffsetLocalPositionX + buttonOffset + 0.4f, trScrollingContentOffset.localPosition.y, trScrollingContentOffset.localPosition.z);
        scrollAreaCollider.size = new Vector3(CameraConfig.CameraZoomFactor * CameraConfig.ScreenWidth / CameraConfig.PixelsPerMeter * 2f, btnPartPref.Height, 0.05f);
      }
    }

    private void updatePartBtn(CoreDataShop.PartType partType)
    {
      // Counts come from the inventory, since this runs only from userPartChanged.
      int countOfParts = canUseUserParts ? GamePartData.GetCountOfPart(partType) : missionParts[partType];
      if (!partButtons.ContainsKey(partType))
      {
        if (!CoreData.gameMode.CanAppendPartBtn)
          return;
        // A new type goes after every existing button: with 2 service and 3 part buttons it takes
        // index 5, and the tray is relaid out for 6.
        int buttonIndex = partButtons.Count + staticServiceBtns.Length;
        instantiatePartBtn(partType, countOfParts, buttonIndex++);
        changePartZonePosition(buttonIndex);
      }
      else
        partButtons[partType].countOfParts = countOfParts - roverDataModel.GetCountOfUsedPart(partType);
    }

    public void generateCoustructionZone()
    {
      for (int index1 = 0; index1 < constrZoneHeight; ++index1)
      {
        for (int index2 = 0; index2 < constrZoneWidth; ++index2)
        {
          BtnPartSlot btnPartSlot = Object.Instantiate<BtnPartSlot>(btnPartSlotPref);
          btnPartSlot.elementTransform.parent = constructionZoneTr;
          // Columns are centred around the zone origin: for width 10, column c sits (c - 5)
          // pitches from it plus 0.5, so with pitch 1.2 column 0 is at -5.5 and column 9 at 5.3;
          // rows stack upward from y 0.
          btnPartSlot.elementTransform.localPosition = new Vector3((btnPartSlot.Width + btnPartSlot.Border) * (float) ((double) index2 - Math.Floor((double) constrZoneWidth / 2.0)) + 0.5f, (btnPartSlot.Height + btnPartSlot.Border) * (float) index1, 0.0f);
          btnPartSlot.Init(index1, index2);
          btnPartSlot.isDown += new Action<BtnPartSlot>(clickDownOnSlotBtn);
          btnPartSlot.isClick += new Action<BtnPartSlot>(clickClickOnSlotBtn);
          constructionZoneView[index1, index2] = btnPartSlot;
        }
      }
      // Zooms only if not already zoomed, so a call while zoomed leaves the scale unchanged.
      scaleConstructionZone(true);
    }

    private void scaleConstructionZone(bool needScale)
    {
      // zoomStep is +1 for zooming in, -1 for undoing a zoom and 0 when nothing changes, so scale and
      // offset change symmetrically.
      int zoomStep = 0;
      if (needScale && !wasScale)
      {
        zoomStep = 1;
        wasScale = true;
      }
      else if (!needScale && wasScale)
      {
        zoomStep = -1;
        wasScale = false;
      }
      // Zooming enlarges grid and tray by ZOOM_0_1 and lowers the grid by 1.2; undoing subtracts
      // the same amounts, and repeating the same request changes nothing.
      constructionZoneTr.localScale += zoomStep * ScalePresets.ZOOM_0_1;
      constructionZoneTr.transform.localPosition -= zoomStep * new Vector3(0.0f, 1.2f, 0.0f);
      partsZoneTr.localScale += zoomStep * ScalePresets.ZOOM_0_1;
    }

    private void dragAndDropPart()
    {
      // With more than one finger down, the drag neither moves nor drops.
      if (Input.touchCount <= 1)
      {
        if (dnd)
          dndMove();
        if (!Input.GetMouseButtonUp(0) || !dnd)
          return;
        dndDrop();
      }
    }

    private void dndMove()
    {
      Vector3 mousePosition = GetMousePosition;
      // Slot instances are clones of btnPartSlotPref, whose names contain the prefab name, so a
      // hit on any slot collider snaps the part to that slot's centre and keeps its z.
      if (Physics.Raycast(Camera.main.ScreenPointToRay(mousePosition), out hit, 100f, 32768) && hit.collider.name.Contains(btnPartSlotPref.name))
      {
        dndObject.GlobalPosition = new Vector3(hit.collider.transform.position.x, hit.collider.transform.position.y, dndObject.GlobalPosition.z);
      }
      else
      {
        // Away from slots, the part follows the pointer's world point at its current z.
        Vector3 worldPoint = Camera.main.ScreenToWorldPoint(mousePosition);
        dndObject.GlobalPosition = new Vector3(worldPoint.x, worldPoint.y, dndObject.elementTransform.position.z);
      }
    }

    private void dndDrop()
    {
      // Cleared first, so an early return cannot leave the drag running.
      dnd = false;
      if (Physics.Raycast(Camera.main.ScreenPointToRay(GetMousePosition), out hit, 100f, 32768) && hit.collider.name.Contains(btnPartSlotPref.name))
      {
        BtnPartSlot component = hit.collider.transform.GetComponent<BtnPartSlot>();
        if (component == null)
          return;
        // A game-mode veto sends the part back to the tray.
        if (!CoreData.gameMode.CanDndDrop(component, dndObject))
        {
          hideDndObject(true, true);
        }
        else
        {
          if (!roverDataModel.CanPastePartToSlot(component, dndObject))
          {
            // A cabin from the grid that cannot go into the target slot is restored to its original
            // slot, while other parts fly back to the tray.
            if (dndObject.CurrntPartType == CoreDataShop.PartType.cabin && tmpPartSlot != null)
            {
              roverDataModel.PastePartToSlot(tmpPartSlot, dndObject);
              dndObject.Hide();
            }
            else
              hideDndObject(true, true);
            UpdateCenterOfMass();
            return;
          }
          // The slot's old type and the part's rotation are read before pasting, because the paste
          // replaces the slot's contents.
          CoreDataShop.PartType currentPartType = component.CurrentPartType;
          float rotatePosition = dndObject.GetRotatePosition;
          if (roverDataModel.PastePartToSlot(component, dndObject))
          {
            // On success, the drag object takes the displaced type and moves to the slot, then
            // flies back to the tray itself (no clone), which returns the displaced part to the
            // model.
            dndObject.SetType(currentPartType, rotatePosition);
            dndObject.GlobalPosition = new Vector3(component.elementTransform.position.x, component.elementTransform.position.y, component.elementTransform.position.z);
            hideDndObject(false, true);
          }
          else
            dndObject.Hide();
        }
      }
      else if (dndObject.CurrntPartType == CoreDataShop.PartType.cabin && tmpPartSlot != null)
      {
        roverDataModel.PastePartToSlot(tmpPartSlot, dndObject);
        dndObject.Hide();
      }
      else
        hideDndObject(true, true);
      UpdateCenterOfMass();
    }

    private void hideDndObject(bool needClone = true, bool needAnimated = true)
    {
      BtnPart btnPart = (BtnPart) null;
      // Only part types with a tray button are handled; for others the method returns before the
      // model or the drag objects are touched.
      if (partButtons.ContainsKey(dndObject.CurrntPartType))
        btnPart = partButtons[dndObject.CurrntPartType];
      else
        return;
      // Gives the part back to the model and refreshes the centre of mass before any animation
      // starts.
      roverDataModel.ReturnPart(dndObject.CurrntPartType);
      UpdateCenterOfMass();
      // Animation is skipped when the drag object lies outside screen size in world units on
      // either axis; at 1920 pixels and 100 per metre, |x| ≥ 19.2 hides both objects at once.
      if (Math.Abs(dndObject.transform.position.x) >= (double) CameraConfig.ScreenWidth / (double) CameraConfig.PixelsPerMeter || Math.Abs(dndObject.transform.position.y) >= (double) CameraConfig.ScreenHeight / (double) CameraConfig.PixelsPerMeter)
        needAnimated = false;
      if (needAnimated)
      {
        // With a clone, the flight object copies position, type and rotation and flies to the
        // button in 0.3 s, while dndObject hides at once and is free for the next drag; without
        // one, dndObject flies itself and hides when the tween completes.
        if (needClone)
        {
          dndFlightObject.Show();
          dndFlightObject.GlobalPosition = dndObject.GlobalPosition;
          dndFlightObject.SetType(dndObject.CurrntPartType, dndObject.GetRotatePosition);
          dndFlightObjectMotionTweener = dndFlightObject.elementTransform.DOMove(btnPart.elementTransform.position, 0.3f, false).SetEase(Ease.InOutBack).OnComplete(() => dndFlightObject.Hide());
          dndFlightObjectRotationTweener = dndFlightObject.elementTransform.DORotate(new Vector3(0.0f, 0.0f, 0.0f), 0.3f).SetEase(Ease.OutSine);
          dndObject.Hide();
        }
        else
        {
          dndObjectMotionTweener = dndObject.elementTransform.DOMove(btnPart.elementTransform.position, 0.3f, false).SetEase(Ease.InOutBack).OnComplete(() => dndObject.Hide());
          dndObjectRotationTweener = dndObject.elementTransform.DORotate(new Vector3(0.0f, 0.0f, 0.0f), 0.3f).SetEase(Ease.OutSine);
        }
      }
      else
      {
        dndObject.Hide();
        dndFlightObject.Hide();
      }
    }
  }
}
