/*
 * Turns on-screen tk2d buttons into static Action events for forward, back, turbo and jet input,
 * and plays motor and boost sounds. Start hides the turbo and jet buttons, sizes the forward
 * collider to the screen height, and subscribes the button handlers and CoreData.GameStateChanged;
 * OnDestroy removes these subscriptions. Update shows the turbo or jet button only while the rover
 * has an active part of that kind, and sends a release when the part disappears. gameStateChanged
 * releases all inputs and locks controls in end states; on pilotDown it fires one random input
 * once. The jet button state is static, so all instances share it.
 */
using UnityEngine;
using System;

namespace RC.UI
{
  public class CarController : MonoBehaviour
  {
    [SerializeField]
    private tk2dUIItem BtnForward;
    [SerializeField]
    private tk2dUIItem BtnBack;
    [SerializeField]
    private tk2dUIItem BtnTurbo;
    [SerializeField]
    private tk2dUIItem BtnJet;
    [SerializeField]
    private tk2dSprite BtnJetSprite;
        [SerializeField]
    private BoxCollider btnForwardCollider;
    [SerializeField]
    private RoverImpact roverImpact;

    /// <summary>
    /// Static events start as empty lambdas so invoking them never fails; true means pressed, false
    /// means released.
    /// </summary>
    public static Action<bool> ClickBtnForwardEvent = (bool isActive) => { };
    public static Action<bool> ClickBtnBackEvent = (bool isActive) => { };
    public static Action<bool> ClickBtnTurboEvent = (bool isActive) => { };
    public static Action<bool, BtnJetState> ClickBtnJetEvent = (bool isActive, BtnJetState state) => { };

    private DieEffect randomDieEffect;
    private bool lockControls;

    /// <summary>
    /// Static and shared; its numeric value is passed directly as the sprite id of BtnJetSprite.
    /// </summary>
    public static BtnJetState btnJetState = BtnJetState.Normal;

    public enum BtnJetState
    {
      Normal = 2,
      Used = 3,
      Drop = 13
    }

    /// <summary>
    /// Values 1 to 4 line up with the Random.Range bounds in gameStateChanged; 0 means no effect
    /// has been chosen yet.
    /// </summary>
    private enum DieEffect
    {
      None = 0,
      ClickBtnForwardEvent = 1,
      ClickBtnBackEvent = 2,
      ClickBtnTurboEvent = 3,
      ClickBtnJetEvent = 4
    }

    private void OnDestroy()
    {
      // Removing a new Action works because delegates compare equal by target and method.
      this.BtnForward.OnDown -= new Action(this.btnForwardDown);
      this.BtnForward.OnUp -= new Action(this.btnForwardUp);

      this.BtnBack.OnDown -= new Action(this.btnBackDown);
      this.BtnBack.OnUp -= new Action(this.btnBackUp);

      this.BtnTurbo.OnDown -= new Action(this.btnTurboDown);
      this.BtnTurbo.OnUp -= new Action(this.btnTurboUp);

      this.BtnJet.OnDown -= new Action(this.btnJetDown);
      this.BtnJet.OnUp -= new Action(this.btnJetUp);

      CoreData.GameStateChanged -= gameStateChanged;
    }

    // Use this for initialization
    private void Start()
    {
            this.BtnTurbo.gameObject.SetActive(false);
            this.BtnJet.gameObject.SetActive(false);
            
      this.randomDieEffect = DieEffect.None;
      btnJetState = CarController.BtnJetState.Normal;

      // Collider centre y is ScreenHeight / 200 + 1 and height is ScreenHeight / 50; e.g. 1080
      // gives centre 6.4 and height 21.6.
      this.btnForwardCollider.center = new Vector3(this.btnForwardCollider.center.x, CameraConfig.ScreenHeight / 200f + 1f, this.btnForwardCollider.center.z);
      this.btnForwardCollider.size = new Vector3(this.btnForwardCollider.size.x, CameraConfig.ScreenHeight * 2f / 100, this.btnForwardCollider.size.z);

      this.BtnForward.OnDown += new Action(this.btnForwardDown);
      this.BtnForward.OnUp += new Action(this.btnForwardUp);
      
      this.BtnBack.OnDown += new Action(this.btnBackDown);
      this.BtnBack.OnUp += new Action(this.btnBackUp);
      
      this.BtnTurbo.OnDown += new Action(this.btnTurboDown);
      this.BtnTurbo.OnUp += new Action(this.btnTurboUp);
      
      this.BtnJet.OnDown += new Action(this.btnJetDown);
      this.BtnJet.OnUp += new Action(this.btnJetUp);

      // Removed again in OnDestroy.
      CoreData.GameStateChanged += new EventHandler(this.gameStateChanged);
    }

    // Update is called once per frame
    private void Update()
    {
      // Polled every frame; when turbine parts drop to zero while the button is visible, it hides
      // and sends a turbo release once.
      if (RoverImpact.GetCountOfActivePart(CoreDataShop.PartType.turbine) > 0)
      {
                if (!this.BtnTurbo.gameObject.activeSelf)
                {
                    this.BtnTurbo.gameObject.SetActive(true);
                }

      }
      else if ((RoverImpact.GetCountOfActivePart(CoreDataShop.PartType.turbine) == 0) && this.BtnTurbo.gameObject.activeSelf)
      {
                this.BtnTurbo.gameObject.SetActive(false);
                ClickBtnTurboEvent(false);
      }

      if (RoverImpact.GetCountOfActivePart(CoreDataShop.PartType.jet) > 0)
      {
        // The jet sprite is refreshed every frame from the shared jet state while the button is
        // visible.
        BtnJetSprite.SetSprite((int)btnJetState);
                if (!this.BtnJet.gameObject.activeSelf)
                {
                    this.BtnJet.gameObject.SetActive(true);
                }
      }
      else if ((RoverImpact.GetCountOfActivePart(CoreDataShop.PartType.jet) == 0) && this.BtnJet.gameObject.activeSelf)
      {
                this.BtnJet.gameObject.SetActive(false);
                ClickBtnJetEvent(false, btnJetState);
      }

            // While running, each held button re-requests its sound every frame as long as energy
            // is positive.
            if (CoreData.gameState == CoreData.GameState.gameRuning)
                {
                    if (this.BtnForward.IsPressed && CoreData.CurrentLevel.energy > 0f)
                    {
                        AudioManager.PlaySpecialFx(AudioManager.SpecialAudioEffect.MotorFx);
                    }

                    if (this.BtnBack.IsPressed && CoreData.CurrentLevel.energy > 0f)
                    {
                        AudioManager.PlaySpecialFx(AudioManager.SpecialAudioEffect.MotorFx);
                    }

                    if (this.BtnTurbo.IsPressed && CoreData.CurrentLevel.energy > 0f)
                    {
                        AudioManager.PlaySpecialFx(AudioManager.SpecialAudioEffect.BoostFx);
                    }
                }
    }

    private void gameStateChanged(object sender, EventArgs e)
    {
      // Unlocked on every state change, so only the end states below leave controls locked.
      this.lockControls = false;

      if (CoreData.gameState == CoreData.GameState.finish || CoreData.gameState == CoreData.GameState.fuelEmpty || CoreData.gameState == CoreData.GameState.pilotDown || CoreData.gameState == CoreData.GameState.timeIsOwer)
      {
        ClickBtnBackEvent(false);
        ClickBtnForwardEvent(false);
        ClickBtnTurboEvent(false);
        ClickBtnJetEvent(false, btnJetState);

        this.lockControls = true;
      }

      // Random.Range with ints excludes the max: (1,5) picks 1 to 4, so jet is possible; (1,4)
      // picks 1 to 3; (1,3) picks forward or back. randomDieEffect stays set, so the effect fires
      // only once.
      if (CoreData.gameState == CoreData.GameState.pilotDown && this.randomDieEffect == DieEffect.None)
      {
                if ((this.BtnTurbo.gameObject.activeSelf) && (this.BtnJet.gameObject.activeSelf))
                {
                    this.randomDieEffect = (DieEffect)UnityEngine.Random.Range(1, 5);
                }
                else if (this.BtnTurbo.gameObject.activeSelf)
                {
                    this.randomDieEffect = (DieEffect)UnityEngine.Random.Range(1, 4);
                }
                else
                {
                    this.randomDieEffect = (DieEffect)UnityEngine.Random.Range(1, 3);
                }

        switch (this.randomDieEffect)
        {
          case DieEffect.ClickBtnBackEvent:
            ClickBtnBackEvent(true);

            break;
          case DieEffect.ClickBtnForwardEvent:
            ClickBtnForwardEvent(true);

            break;
          case DieEffect.ClickBtnTurboEvent:
            ClickBtnTurboEvent(true);

            break;
          case DieEffect.ClickBtnJetEvent:
            ClickBtnJetEvent(true, btnJetState);

            break;
        }
      }
      else if (this.randomDieEffect != DieEffect.None)
      {
        ClickBtnBackEvent(false);
        ClickBtnForwardEvent(false);
        ClickBtnTurboEvent(false);
        ClickBtnJetEvent(false, btnJetState);
      }

      // Re-sends input for buttons still held when the state returns to running, e.g. after a
      // refuel, since the press event is not fired again.
      this.clickButtonsIfRefuel();
    }

    private void clickButtonsIfRefuel()
    {
      if (CoreData.gameState == CoreData.GameState.gameRuning)
      {
        if (this.BtnForward.IsPressed)
        {
          ClickBtnForwardEvent(true);

          if (CoreData.CurrentLevel.energy > 0f)
          {
                        AudioManager.PlaySpecialFx(AudioManager.SpecialAudioEffect.MotorFx);
                    }
        }

        if (this.BtnBack.IsPressed)
        {
          ClickBtnBackEvent(true);

          if (CoreData.CurrentLevel.energy > 0f)
          {
            AudioManager.PlaySpecialFx(AudioManager.SpecialAudioEffect.MotorFx);
          }
        }

        if (this.BtnTurbo.IsPressed)
        {
          ClickBtnTurboEvent(true);

          if (CoreData.CurrentLevel.energy > 0f)
          {            
            AudioManager.PlaySpecialFx(AudioManager.SpecialAudioEffect.BoostFx);
          }
        }

        if (this.BtnJet.IsPressed)
        {
          ClickBtnJetEvent(true, btnJetState);
        }
      }
    }

    private void btnForwardDown()
    {
      // While fuel is empty or controls are locked, presses and releases are both ignored.
      if (CoreData.gameState == CoreData.GameState.fuelEmpty || this.lockControls)
        {
                return;
            }

      ClickBtnForwardEvent(true);

      if (CoreData.CurrentLevel.energy > 0f)
      {
        AudioManager.PlaySpecialFx(AudioManager.SpecialAudioEffect.MotorFx);
      }
    }

    private void btnForwardUp()
    {
      if (CoreData.gameState == CoreData.GameState.fuelEmpty || this.lockControls)
        {
                return;
            }

      ClickBtnForwardEvent(false);
      // Releasing always stops the motor sound, whatever the energy level.
      AudioManager.StopSpecialFx(AudioManager.SpecialAudioEffect.MotorFx);
    }

    private void btnBackDown()
    {
      if (CoreData.gameState == CoreData.GameState.fuelEmpty || this.lockControls)
        {
                return;
            }

      ClickBtnBackEvent(true);

      if (CoreData.CurrentLevel.energy > 0)
      {
        AudioManager.PlaySpecialFx(AudioManager.SpecialAudioEffect.MotorFx);
      }
    }

    private void btnBackUp()
    {
      if (CoreData.gameState == CoreData.GameState.fuelEmpty || this.lockControls)
        {
                return;
            }

      ClickBtnBackEvent(false);
      AudioManager.StopSpecialFx(AudioManager.SpecialAudioEffect.MotorFx);
    }

    private void btnTurboDown()
    {
                if (CoreData.gameState == CoreData.GameState.fuelEmpty || this.lockControls)
        {
                    return;
                }

      ClickBtnTurboEvent(true);

      if (CoreData.CurrentLevel.energy > 0f)
      {
        AudioManager.PlaySpecialFx(AudioManager.SpecialAudioEffect.BoostFx);
      }
    }

    private void btnTurboUp()
    {
      if (CoreData.gameState == CoreData.GameState.fuelEmpty || this.lockControls)
        {
                return;
            }

      AudioManager.StopSpecialFx(AudioManager.SpecialAudioEffect.BoostFx);
      ClickBtnTurboEvent(false);
    }

    private void btnJetDown()
    {
      // A Used jet ignores presses before the other checks run.
      if (CarController.btnJetState == CarController.BtnJetState.Used)
        {
                return;
            }

      if (CoreData.gameState == CoreData.GameState.fuelEmpty || this.lockControls)
        {
                return;
            }

      ClickBtnJetEvent(true, btnJetState);

      // The turbo flag is set only from the Normal state.
      if (btnJetState == CarController.BtnJetState.Normal)
      {
        CoreData.CurrentLevel.turboIsActivated = true;
      }
    }

    private void btnJetUp()
    {
      // Release has no lock check: it always switches to Drop, updates the sprite at once and
      // sends a jet release.
      CarController.btnJetState = CarController.BtnJetState.Drop;
      BtnJetSprite.SetSprite((int)CarController.btnJetState);
      ClickBtnJetEvent(false, btnJetState);
    }
  }
}
