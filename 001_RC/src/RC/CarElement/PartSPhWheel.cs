/*
 * Drives a single wheel through one WheelJoint2D. Forward and back actions pulse the joint motor
 * for one physics step, spend fuel and broadcast a power figure keyed by instance ID, much as the
 * track part does for many joints. Every physics step first recomputes the suspension spring from
 * how far the wheel sits from its background transform, using settings read afresh from
 * partSPrWheel. LateUpdate keeps the anchor and engine visuals attached to the moving wheel.
 */
using System;
using System.Collections;
using UnityEngine;

namespace RC.CarElement
{
  public class PartSPhWheel : PartSpecialPhysics
  {
    private const int ACCELERATION_COEFF = 1000;
    private const float POWER_COEFF = 0.01f;
    [SerializeField]
    private PartSPrWheel partSPrWheel;
    [SerializeField]
    private Transform wheelBgTransform;
    [SerializeField]
    private Transform wheelTransform;
    [SerializeField]
    private WheelJoint2D wheelSpring;
    [SerializeField]
    private float CurrentWheelPower;
    private Rigidbody2D CachedRigidbody2D;
    public static Action<int, float> WheelPowerActive = (instanceID, power) => {};
    private int instanceIDCache = -1;
    /// <summary>
    /// These act as defaults only until the first FixedUpdate, which overwrites all six from
    /// partSPrWheel.SuspensionProperties.
    /// </summary>
    private float MAX_SPRING = 4.5f;
    private float MAX_DAMPER = 1f;
    private float TOP_WHEEL_POSITION = 0.5f;
    private float BOTTOM_WHEEL_POSITION = -0.3f;
    private float FREE_WHEEL_ZONE_TOP = 0.1f;
    private float FREE_WHEEL_ZONE_BOTTOM = -0.1f;

    private int instanceID
    {
      get
      {
        if (this.instanceIDCache == -1)
          this.instanceIDCache = this.gameObject.GetInstanceID();
        return this.instanceIDCache;
      }
    }

    protected override void Awake()
    {
      base.Awake();
      // Cached once; the motor coroutines read this body's angular velocity rather than the
      // joint's speed.
      this.CachedRigidbody2D = this.partSPrWheel.WheelTransform.GetComponent<Rigidbody2D>();
    }

    protected override void Update()
    {
      base.Update();
    }

    /// <summary>
    /// Runs after physics and Update, so the visuals follow the wheel's position for this frame.
    /// </summary>
    protected override void LateUpdate()
    {
      if (this.partSPrWheel.AnchorWheelTransform != null)
      {
        // The anchor takes the wheel's x and y but keeps its own z, and its rotation is reset so
        // it never spins with the wheel.
        Vector3 anchorPosition = new Vector3(this.partSPrWheel.WheelTransform.position.x, this.partSPrWheel.WheelTransform.position.y, this.partSPrWheel.AnchorWheelTransform.position.z);
        this.partSPrWheel.AnchorWheelTransform.position = anchorPosition;
        this.partSPrWheel.AnchorWheelTransform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
      }
      if (this.partSPrWheel.EngineTransform == null)
        return;
      // The engine copies the background's y and rotation, keeps its own z and gets a random
      // offset on x each frame.
      Vector3 enginePosition = new Vector3(this.partSPrWheel.BgTransform.position.x + UnityEngine.Random.Range(-0.1f, SpendFuelTime), this.partSPrWheel.BgTransform.position.y, this.partSPrWheel.EngineTransform.position.z);
      this.partSPrWheel.EngineTransform.rotation = this.partSPrWheel.BgTransform.rotation;
      this.partSPrWheel.EngineTransform.position = enginePosition;
    }

    protected override void FixedUpdate()
    {
      base.FixedUpdate();
      // The suspension update runs every step, before the idle check can return.
      this.springProgressiveCharactersCalculating();
      // Idle handling below: zero power is broadcast, then, if a joint is assigned, its signed
      // speed is kept and its motor turned off.
      if (this.ActiveForward || this.ActiveBack)
        return;
      PartSPhWheel.WheelPowerActive(this.instanceID, 0.0f);
      if (this.wheelSpring == null)
        return;
      this.CurrentWheelPower = this.wheelSpring.jointSpeed;
      this.wheelSpring.useMotor = false;
    }

    protected override void SpecialForwardAction()
    {
      if (Math.Abs(this.partSPrWheel.Properties.MaxRPM) < 0.00999999977648258)
        return;
      float consumption = this.partSPrWheel.Properties.Consumption;
      this.StartCoroutine(this.IEForwardAction());
      this.SpendFuel(consumption);
      this.CurrentWheelPower = Math.Abs(this.wheelSpring.jointSpeed);
      float speed = Math.Abs(CarBlackBox.exactSpeed);
      // Same power formula as the track: consumption 2, absolute exactSpeed 5 and joint speed 300
      // give 30.
      float power = (float) ((double) consumption * (double) speed * (double) this.CurrentWheelPower * 0.00999999977648258);
      PartSPhWheel.WheelPowerActive(this.instanceID, power);
    }

    /// <summary>
    /// One-shot pulse: only while the spin is above -MaxRPM, the motor is enabled for a single
    /// physics step toward a target Acceleration*1000*deltaTime more negative than the current
    /// spin, then switched off.
    /// </summary>
    private IEnumerator IEForwardAction()
    {
      float oZAngularVelocity = this.CachedRigidbody2D.angularVelocity;
      JointMotor2D motor = this.wheelSpring.motor;
      if (oZAngularVelocity > -this.partSPrWheel.Properties.MaxRPM)
      {
        this.wheelSpring.useMotor = true;
        float motorSpeed = oZAngularVelocity - this.partSPrWheel.Properties.Acceleration * 1000f * Time.deltaTime;
        motor.maxMotorTorque = this.partSPrWheel.Properties.MaxTorque;
        motor.motorSpeed = motorSpeed;
        this.wheelSpring.motor = motor;
      }
      yield return new WaitForFixedUpdate();
      this.wheelSpring.useMotor = false;
    }

    protected override void SpecialBackAction()
    {
      if (Math.Abs(this.partSPrWheel.Properties.MaxRPM) < 0.00999999977648258)
        return;
      float consumption = this.partSPrWheel.Properties.Consumption;
      this.StartCoroutine(this.IEBackwardAction());
      this.SpendFuel(consumption);
      this.CurrentWheelPower = Math.Abs(this.wheelSpring.jointSpeed);
      float speed = Math.Abs(CarBlackBox.exactSpeed);
      float power = (float) ((double) consumption * (double) speed * (double) this.CurrentWheelPower * 0.00999999977648258);
      PartSPhWheel.WheelPowerActive(this.instanceID, power);
    }

    /// <summary>
    /// Reverse pulse, engaged only below +MaxRPM; a spin of 100 with Acceleration 0.5 and deltaTime
    /// 0.02 targets 110.
    /// </summary>
    private IEnumerator IEBackwardAction()
    {
      float oZAngularVelocity = this.CachedRigidbody2D.angularVelocity;
      JointMotor2D motor = this.wheelSpring.motor;
      if (oZAngularVelocity < this.partSPrWheel.Properties.MaxRPM)
      {
        this.wheelSpring.useMotor = true;
        float motorSpeed = oZAngularVelocity + this.partSPrWheel.Properties.Acceleration * 1000f * Time.deltaTime;
        motor.maxMotorTorque = this.partSPrWheel.Properties.MaxTorque;
        motor.motorSpeed = motorSpeed;
        this.wheelSpring.motor = motor;
      }
      yield return new WaitForFixedUpdate();
      this.wheelSpring.useMotor = false;
    }

    /// <summary>
    /// Maps the wheel's vertical offset from its background onto spring frequency: inside the free
    /// zone the frequency is left as it was, and outside it the spring stiffens linearly up to
    /// MAX_SPRING at the top or bottom position.
    /// </summary>
    private void springProgressiveCharactersCalculating()
    {
      this.MAX_SPRING = this.partSPrWheel.SuspensionProperties.MAX_SPRING;
      this.MAX_DAMPER = this.partSPrWheel.SuspensionProperties.MAX_DAMPER;
      this.FREE_WHEEL_ZONE_TOP = this.partSPrWheel.SuspensionProperties.FREE_WHEEL_ZONE_TOP;
      this.FREE_WHEEL_ZONE_BOTTOM = this.partSPrWheel.SuspensionProperties.FREE_WHEEL_ZONE_BOTTOM;
      this.TOP_WHEEL_POSITION = this.partSPrWheel.SuspensionProperties.TOP_WHEEL_POSITION;
      this.BOTTOM_WHEEL_POSITION = this.partSPrWheel.SuspensionProperties.BOTTOM_WHEEL_POSITION;
      // Without these three references nothing is written to the joint, though the settings above
      // are still copied.
      if (this.wheelTransform == null || this.wheelSpring == null || this.wheelBgTransform == null)
        return;
      JointSuspension2D suspension = this.wheelSpring.suspension;
      float f = 0.0f;
      float wheelOffset = this.wheelTransform.localPosition.y - this.wheelBgTransform.localPosition.y;
      // With the defaults, an offset of 0.3 gives InverseLerp(0.1, 0.5, 0.3) = 0.5 and a frequency
      // of 2.25, an offset of -0.2 gives 0.5 as well, and anything past 0.5 or -0.3 clamps to 1.
      if (wheelOffset > this.FREE_WHEEL_ZONE_TOP)
        f = Mathf.InverseLerp(this.FREE_WHEEL_ZONE_TOP, this.TOP_WHEEL_POSITION, wheelOffset);
      else if (wheelOffset < this.FREE_WHEEL_ZONE_BOTTOM)
        f = Mathf.InverseLerp(this.FREE_WHEEL_ZONE_BOTTOM, this.BOTTOM_WHEEL_POSITION, wheelOffset);
      float frequency = f * this.MAX_SPRING;
      float dampingRatio = this.MAX_DAMPER;
      // A zero result, from the free zone or from a MAX_SPRING of 0, leaves the joint's previous
      // frequency in place.
      if (frequency != 0.0)
        suspension.frequency = frequency;
      // Negative damping ratios are clamped to 0.
      suspension.dampingRatio = dampingRatio < 0.0 ? 0.0f : dampingRatio;
      suspension.angle = 90f;
      // JointSuspension2D is a struct; the copy must be assigned back for the changes to take
      // effect.
      this.wheelSpring.suspension = suspension;
    }
  }
}
