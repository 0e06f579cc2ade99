/*
 * Pushes this part's Rigidbody2D forward on a turbo action with a force that weakens as car speed
 * rises, spends fuel and broadcasts a power figure keyed by instance ID; each physics step with
 * turbo inactive broadcasts zero instead.
 */
using System;
using UnityEngine;

namespace RC.CarElement
{
  public class PartSPhTurbo : PartSpecialPhysics
  {
    private const float MIN_FORCE_SPEED = 2f;
    private const float MIN_ENERGY = 0.0f;
    private const int FIRE_PARTICLE_EMIT = 1;
    [SerializeField]
    private PartSPrTurbo partSPrTurbo;
    public static Action<int, float> TurboPowerActive = (instanceID, power) => {};
    private int instanceIDCache = -1;

    private int instanceID
    {
      get
      {
        if (this.instanceIDCache == -1)
          this.instanceIDCache = this.gameObject.GetInstanceID();
        return this.instanceIDCache;
      }
    }

    protected override void FixedUpdate()
    {
      base.FixedUpdate();
      if (this.ActiveTurbo)
        return;
      PartSPhTurbo.TurboPowerActive(this.instanceID, 0.0f);
    }

    protected override void SpecialTurboAction()
    {
      Rigidbody2D body = this.GetComponent<Rigidbody2D>();
      // The push needs level energy above zero, but fuel is spent and power broadcast either way.
      if (CoreData.CurrentLevel.energy > 0.0)
      {
        this.partSPrTurbo.FireParticle.Emit(1);
        float power = this.partSPrTurbo.Properties.Power;
        // Speed is floored at 2, so the divisor below never drops under 0.4.
        float speed = Mathf.Abs(CarBlackBox.speed) < 2.0 ? 2f : Mathf.Abs(CarBlackBox.speed);
        // Force is 60*power*fixedDeltaTime*5/speed along local x: power 10, step 0.02 and speed 10
        // give 6, while at speed 1 the floor makes it 30.
        Vector2 force = 60f * Vector2.right * power * Time.fixedDeltaTime / (speed / 5f);
        body.AddRelativeForce(force);
      }
      this.SpendFuel(this.partSPrTurbo.Properties.Consumption);
      // Reported power is consumption times 50, independent of the force applied.
      PartSPhTurbo.TurboPowerActive(this.instanceID, this.partSPrTurbo.Properties.Consumption * 50f);
    }
  }
}
