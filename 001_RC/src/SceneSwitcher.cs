/*
 * Drives a full-screen fade overlay used around scene loads: a solid sprite, a vignette sprite, a
 * spaceship sprite, a progress bar and a screen-sized collider. Awake copies the inspector
 * references into static fields so the static methods can reach them without an instance; until an
 * instance has woken, those fields stay null. SwitchToScene makes the overlay opaque. Once the
 * solid sprite's tween completes, it starts an async load on the caller's MonoBehaviour, which
 * widens the progress bar as loading proceeds. StartFadeInAnimation fades the overlay away and
 * deactivates it when done, and CrossFadeActive stays true from the start of either fade until
 * that deactivation.
 */
using System.Collections;
using DG.Tweening;
using RC.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSwitcher : MonoBehaviour {
   #region serilize fields

   [SerializeField]
   private tk2dSlicedSprite  fadeSceneSlicedSprite;
   [SerializeField]
   private tk2dSlicedSprite  fadeVinetteSceneSlicedSprite;
   [SerializeField]
   private tk2dSprite        spaceship;
   [SerializeField]
   private tk2dSlicedSprite  progressBar;
   [SerializeField]
   private BoxCollider       fadeBoxCollider;
   [SerializeField]
   private Transform         mainCameraPosition;

   #endregion



   #region chache variables

   /// <summary>
   /// Static copies of the serialized fields, set in Awake. The static methods read only these, so
   /// they drive whichever SceneSwitcher woke last.
   /// </summary>
   private static tk2dSlicedSprite fadeSceneSlicedSpriteCache;
   private static tk2dSlicedSprite fadeVinetteSceneSlicedSpriteCache;
   private static tk2dSlicedSprite progressBarCache;
   private static tk2dSprite       spaceshipCache;
   private static BoxCollider      fadeBoxColliderCache;

   #endregion



   #region variables

   private const float timeOfAnumation = 0.35f;

   /// <summary>
   /// Set true when either fade starts, and set false only in turnOffCollider. That happens after
   /// the fade-in tween completes or through TurnOffCrossFadeElement.
   /// </summary>
   public static bool  CrossFadeActive = true;

   private Transform  thisTransform;

   #endregion



   #region Mono

   private void Awake () {
      DOTween.Init ();
      fadeSceneSlicedSpriteCache    = fadeSceneSlicedSprite;
      fadeVinetteSceneSlicedSpriteCache = fadeVinetteSceneSlicedSprite;
      progressBarCache = progressBar;
      fadeBoxColliderCache = fadeBoxCollider;
      spaceshipCache = spaceship;
      thisTransform = transform;
      
      // Snaps to the camera here and again every frame in Update, so the overlay stays over the
      // view as the camera moves.
      if (mainCameraPosition != null) {
         thisTransform.position = mainCameraPosition.position;
      }
   }

   private void OnEnable () {
      // The bar restarts at zero width on each enable, and loadLevel widens it later.
      progressBarCache.dimensions = new Vector2(0,progressBarCache.dimensions.y);
      // Screen size in sprite units at the current zoom, with a 10-unit margin. For example, a
      // 1920x1080 screen at zoom 2 gives 970x550.
      Vector2 scale = new Vector2 (Mathf.Ceil (CameraConfig.ScreenWidth / CameraConfig.CameraZoomFactor) + 10,
                                   Mathf.Ceil (CameraConfig.ScreenHeight / CameraConfig.CameraZoomFactor) + 10);
      fadeSceneSlicedSprite.dimensions = scale;
      fadeVinetteSceneSlicedSprite.dimensions = scale;
      // The collider works in world units, so the screen size is also divided by PixelsPerMeter
      // and given a thin 0.05 depth. For example, 1920 / (2 * 100) gives a width of 9.6.
      fadeBoxCollider.size = new Vector3 ((CameraConfig.ScreenWidth) / (CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter),
                                          (CameraConfig.ScreenHeight) / (CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter), 0.05f);
   }

   private void Update() {
      if(mainCameraPosition != null) {
         thisTransform.position = mainCameraPosition.position;
      }
   }

   #endregion



   #region public methods

   /// <summary>
   /// Makes the overlay and spaceship opaque over a quarter of the animation time (0.0875 s) and
   /// clears the vignette at once. Unlike SwitchToScene, it loads nothing and leaves
   /// CrossFadeActive unchanged.
   /// </summary>
   public static void TurnOnCrossFadeElement() {
      turnOnCollider ();
      fadeVinetteSceneSlicedSpriteCache.color = ColorPresets.TRANSPARENT;
      spaceshipCache.DOColor (ColorPresets.NORMAL, timeOfAnumation / 4).SetEase(Ease.OutCubic);
      fadeSceneSlicedSpriteCache.DOColor (ColorPresets.NORMAL, timeOfAnumation / 4).SetEase(Ease.OutCubic);
   }

   /// <summary>
   /// Hides the overlay at once with no tween. turnOffCollider also deactivates the objects and
   /// clears CrossFadeActive.
   /// </summary>
   public static void TurnOffCrossFadeElement() {
      turnOffCollider ();
      fadeVinetteSceneSlicedSpriteCache.color = ColorPresets.TRANSPARENT;
      spaceshipCache.color = ColorPresets.TRANSPARENT;
      fadeSceneSlicedSpriteCache.color = ColorPresets.TRANSPARENT;
   }

   public static void StartFadeInAnimation() {
      fadeInAnum ();
   }

   public enum Scene {
      MainLoader,
      Game,
      MenuNew
   }

   /// <summary>
   /// The enum member's name is used as the scene name, so each member must match a scene in the
   /// build. The load coroutine runs on instance, so disabling or destroying that object stops the
   /// progress bar updates.
   /// </summary>
   public static void SwitchToScene(Scene scene, MonoBehaviour instance) {
      fadeOutAnum (scene.ToString(), instance);
   }

   #endregion



   #region static private method

   private static void startLoadLevel(string sceneName, MonoBehaviour instance) {
      instance.StartCoroutine (loadLevel (sceneName));
   }

   /// <summary>
   /// Tweens the solid sprite and spaceship to transparent and the vignette to half transparent
   /// over 0.35 s. Only the solid sprite's tween calls turnOffCollider, so without that sprite the
   /// overlay stays active.
   /// </summary>
   private static void fadeInAnum() {
      CrossFadeActive = true;
      turnOnCollider ();
      if (fadeVinetteSceneSlicedSpriteCache != null) {
         fadeVinetteSceneSlicedSpriteCache.DOColor (ColorPresets.TRANSPARENT_0_5, timeOfAnumation).SetEase(Ease.OutCubic);
      }
      if (spaceshipCache != null) {
         spaceshipCache.DOColor (ColorPresets.TRANSPARENT, timeOfAnumation).SetEase(Ease.OutCubic);
      }
      if (fadeSceneSlicedSpriteCache != null) {
         fadeSceneSlicedSpriteCache.DOColor (ColorPresets.TRANSPARENT, timeOfAnumation).SetEase(Ease.OutCubic)
                                   .OnComplete(turnOffCollider);
      }
   }

   private static void fadeOutAnum(string sceneName, MonoBehaviour instance) {
      CrossFadeActive = true;
      turnOnCollider ();
      if (fadeVinetteSceneSlicedSpriteCache != null) {
         fadeVinetteSceneSlicedSpriteCache.DOColor (ColorPresets.TRANSPARENT, timeOfAnumation / 2).SetEase(Ease.OutCubic);
      }
      if (spaceshipCache != null) {
         spaceshipCache.DOColor (ColorPresets.NORMAL, timeOfAnumation / 2).SetEase(Ease.OutCubic);
      }
      if (fadeSceneSlicedSpriteCache != null) {
         // The scene load is chained to this tween's completion, so it starts 0.175 s after the
         // fade begins. Without the solid sprite, no load starts.
         fadeSceneSlicedSpriteCache.DOColor (ColorPresets.NORMAL, timeOfAnumation / 2).SetEase(Ease.OutCubic)
                                   .OnComplete (delegate {
            startLoadLevel (sceneName, instance);
         });
      }
   }
    
   /// <summary>
   /// Deactivates every overlay object and disables the collider, skipping any reference that is
   /// null, then marks the cross-fade as over.
   /// </summary>
   private static void turnOffCollider(){
      if (spaceshipCache != null) {
         spaceshipCache.gameObject.SetActive (false);
      }
      if (progressBarCache != null) {
         progressBarCache.gameObject.SetActive (false);
      }
      if (fadeSceneSlicedSpriteCache != null) {
         fadeSceneSlicedSpriteCache.gameObject.SetActive (false);
      }
      if (fadeVinetteSceneSlicedSpriteCache != null) {
         fadeVinetteSceneSlicedSpriteCache.gameObject.SetActive (false);
      }
      if (fadeBoxColliderCache != null) {
         fadeBoxColliderCache.enabled = false;
      }
      CrossFadeActive = false;
   }
    
   private static void turnOnCollider(){
      if (spaceshipCache != null) {
         spaceshipCache.gameObject.SetActive (true);
      }
      if (progressBarCache != null) {
         progressBarCache.gameObject.SetActive (true);
      }
      if (fadeSceneSlicedSpriteCache != null) {
         fadeSceneSlicedSpriteCache.gameObject.SetActive (true);
      }
      if (fadeVinetteSceneSlicedSpriteCache != null) {
         fadeVinetteSceneSlicedSpriteCache.gameObject.SetActive (true);
      }
      if (fadeBoxColliderCache != null) {
         fadeBoxColliderCache.enabled = true;
      }
   }

   /// <summary>
   /// The bar width is the zoomed screen width times the load progress fraction; for example, 1920
   /// at zoom 2 with progress 0.5 gives 480. After isDone, the bar is set to the full rounded-up
   /// 960.
   /// </summary>
   private static IEnumerator loadLevel(string sceneName){
      progressBarCache.gameObject.SetActive (true);
      var asyncScene = SceneManager.LoadSceneAsync (sceneName);
      while (!asyncScene.isDone) {
         progressBarCache.dimensions =  new Vector2 (CameraConfig.ScreenWidth/CameraConfig.CameraZoomFactor  *  asyncScene.progress,progressBarCache.dimensions.y);
         yield return null;
      }
      progressBarCache.dimensions =  new Vector2 (Mathf.Ceil (CameraConfig.ScreenWidth/CameraConfig.CameraZoomFactor),progressBarCache.dimensions.y);
   }

   #endregion


}
