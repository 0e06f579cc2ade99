/*
 * Drives a tracked wheel set in a 2D Unity car. Forward and back actions pulse each WheelJoint2D
 * motor in turn through a coroutine, spend fuel and broadcast a power figure keyed by this
 * object's instance ID. On each physics step with neither direction active, the motors are
 * switched off and zero power is broadcast. On every physics step the non-driven wheel bodies are
 * set to the mean angular velocity of the driven joints' connected bodies, so they roll with the
 * track, and each frame the same mean scrolls the track renderer's texture. Start sets the joints'
 * suspension angle before driving begins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RC.CarElement
{
  public class PartSPhTrack : PartSpecialPhysics
  {
    /// <summary>
    /// ACCELERATION_COEFF and POWER_COEFF match the 1000f and 0.01 literals in the motor and power
    /// formulas below.
    /// </summary>
    private const int ACCELERATION_COEFF = 1000;
    private const float POWER_COEFF = 0.01f;
    [SerializeField]
    private PartSPrWheel partSPrWheel;
    [SerializeField]
    private Transform wheelBgTransform;
    [SerializeField]
    private Transform wheelTransform;
    /// <summary>
    /// Public, serializable holder for the track's roller transforms.
    /// </summary>
    public PartSPhTrack.TrackRollersData trackRollersData;
    [SerializeField]
    private WheelJoint2D[] allWheelJoints;
    /// <summary>
    /// Bodies with no motor of their own; FixedUpdate copies the driven joints' average spin onto
    /// them.
    /// </summary>
    [SerializeField]
    private Rigidbody2D[] nonDrivenWheels;
    /// <summary>
    /// Joint speed sampled from the first joint: signed when idle, absolute while driving, where it
    /// is also a factor in the broadcast power.
    /// </summary>
    [SerializeField]
    private float CurrentWheelPower;
    [SerializeField]
    private LineRendererController trackRenderer;
    [SerializeField]
    private float tweakCoeff = 1f;
    /// <summary>
    /// Shared by all track instances; it starts as an empty lambda so invoking it needs no null
    /// check, and listeners tell parts apart by the instance ID argument.
    /// </summary>
    public static Action<int, float> WheelPowerActive = (instanceID, power) => {};
    private int instanceIDCache = -1;

    [SerializeField]
    private float avgWheelAngularVelocity
    {
      // Sums the spin of each joint's connected body; with an empty array the float division is
      // 0/0 and yields NaN.
      get
      {
        float totalAngularVelocity = 0.0f;
        for (int index = 0; index < allWheelJoints.Length; ++index)
        {
          WheelJoint2D wheelJoint2D = allWheelJoints[index];
          totalAngularVelocity += wheelJoint2D.connectedBody.angularVelocity;
        }
        // The mean over all joints: four joints whose bodies each spin at 30 give 30.
        return totalAngularVelocity / allWheelJoints.Length;
      }
    }

    private int instanceID
    {
      get
      {
        // -1 marks a value not yet fetched; the first read stores GetInstanceID so later reads
        // reuse it.
        if (this.instanceIDCache == -1)
          this.instanceIDCache = this.gameObject.GetInstanceID();
        return this.instanceIDCache;
      }
    }

    protected override void Awake()
    {
      base.Awake();
    }

    protected override void Start()
    {
      base.Start();
      this.SetSuspensionAngles();
    }

    protected override void Update()
    {
      base.Update();
      // Scales the mean spin by tweakCoeff and 0.001 before passing it on: a mean of -200 with
      // tweakCoeff 1 passes -0.2.
      this.trackRenderer.OffsetTexture(this.avgWheelAngularVelocity * this.tweakCoeff * 0.001f);
    }

    protected override void FixedUpdate()
    {
      base.FixedUpdate();
      // Idle branch: zero power is broadcast, the first joint's signed speed is kept, and every
      // motor is turned off so the wheels coast.
      if (!this.ActiveForward && !this.ActiveBack)
      {
        PartSPhTrack.WheelPowerActive(this.instanceID, 0.0f);
        this.CurrentWheelPower = this.allWheelJoints[0].jointSpeed;
        foreach (WheelJoint2D allWheelJoint in this.allWheelJoints)
        {
          if (allWheelJoint != null)
            allWheelJoint.useMotor = false;
        }
      }
      // Runs whether or not a direction is active, so unpowered wheels always follow the driven
      // ones.
      for (int index = 0; index < this.nonDrivenWheels.Length; ++index)
      {
        Rigidbody2D nonDrivenWheel = this.nonDrivenWheels[index];
        nonDrivenWheel.angularVelocity = this.avgWheelAngularVelocity;
      }
    }

    protected override void SpecialForwardAction()
    {
      WheelJoint2D wheelJoint2D = this.allWheelJoints[0];
      // A MaxRPM below 0.01 in magnitude ends the action early: no coroutine, no fuel spent and no
      // power broadcast.
      if (Math.Abs(this.partSPrWheel.Properties.MaxRPM) < 0.00999999977648258)
        return;
      float consumption = this.partSPrWheel.Properties.Consumption;
      // Each call starts a fresh coroutine lasting one physics step per joint, so calls that come
      // closer together than that overlap.
      this.StartCoroutine(this.IEForwardAction());
      this.SpendFuel(consumption);
      this.CurrentWheelPower = Math.Abs(wheelJoint2D.jointSpeed);
      float speed = Math.Abs(CarBlackBox.exactSpeed);
      // Power is consumption times the absolute car speed times the joint speed times 0.01:
      // consumption 2, speed 5 and joint speed 300 give 30.
      float power = (float) ((double) consumption * (double) speed * (double) this.CurrentWheelPower * 0.00999999977648258);
      PartSPhTrack.WheelPowerActive(this.instanceID, power);
    }

    /// <summary>
    /// Walks the joints one per physics step: each joint's motor is enabled for a single step,
    /// switched off after the next WaitForFixedUpdate, and then the next joint gets its turn.
    /// </summary>
    private IEnumerator IEForwardAction()
    {
      WheelJoint2D currentWheel = this.allWheelJoints[0];
      for (int i = 0; i < this.allWheelJoints.Length; ++i)
      {
        currentWheel = this.allWheelJoints[i];
        JointMotor2D motor = currentWheel.motor;
        float oZAngularVelocity = currentWheel.connectedBody.angularVelocity;
        // Forward spins toward negative angular velocity; the motor is engaged only while the body
        // is slower than MaxRPM in that direction.
        if (oZAngularVelocity > -this.partSPrWheel.Properties.MaxRPM)
        {
          currentWheel.useMotor = true;
          // The target is pushed Acceleration*1000*deltaTime past the current spin: at -100 with
          // Acceleration 0.5 and deltaTime 0.02 the target is -110.
          float motorSpeed = oZAngularVelocity - this.partSPrWheel.Properties.Acceleration * 1000f * Time.deltaTime;
          motor.maxMotorTorque = this.partSPrWheel.Properties.MaxTorque;
          motor.motorSpeed = motorSpeed;
          // JointMotor2D is a struct, so the edited copy must be written back for the joint to use
          // it.
          currentWheel.motor = motor;
        }
        yield return new WaitForFixedUpdate();
        // Runs whether or not the motor was enabled above.
        currentWheel.useMotor = false;
      }
    }

    protected override void SpecialBackAction()
    {
      WheelJoint2D wheelJoint2D = this.allWheelJoints[0];
      if (Math.Abs(this.partSPrWheel.Properties.MaxRPM) < 0.00999999977648258)
        return;
      float consumption = this.partSPrWheel.Properties.Consumption;
      this.StartCoroutine(this.IEBackwardAction());
      this.SpendFuel(consumption);
      this.CurrentWheelPower = Math.Abs(wheelJoint2D.jointSpeed);
      float speed = Math.Abs(CarBlackBox.exactSpeed);
      float power = (float) ((double) consumption * (double) speed * (double) this.CurrentWheelPower * 0.00999999977648258);
      PartSPhTrack.WheelPowerActive(this.instanceID, power);
    }

    /// <summary>
    /// Mirror of IEForwardAction: engages only below +MaxRPM and raises the target by the same
    /// step, so 100 becomes 110 with Acceleration 0.5 and deltaTime 0.02.
    /// </summary>
    private IEnumerator IEBackwardAction()
    {
      for (int i = 0; i < this.allWheelJoints.Length; ++i)
      {
        WheelJoint2D currentWheel = this.allWheelJoints[i];
        float oZAngularVelocity = currentWheel.connectedBody.angularVelocity;
        JointMotor2D motor = currentWheel.motor;
        if (oZAngularVelocity < this.partSPrWheel.Properties.MaxRPM)
        {
          currentWheel.useMotor = true;
          float motorSpeed = oZAngularVelocity + this.partSPrWheel.Properties.Acceleration * 1000f * Time.deltaTime;
          motor.maxMotorTorque = this.partSPrWheel.Properties.MaxTorque;
          motor.motorSpeed = motorSpeed;
          currentWheel.motor = motor;
        }
        yield return new WaitForFixedUpdate();
        currentWheel.useMotor = false;
      }
    }

    /// <summary>
    /// Sets the suspension axis to 90 degrees; JointSuspension2D is a struct, so each edited copy
    /// is assigned back to its joint.
    /// </summary>
    private void SetSuspensionAngles()
    {
      for (int index = 0; index < this.allWheelJoints.Length; ++index)
      {
        WheelJoint2D allWheelJoint = this.allWheelJoints[index];
        JointSuspension2D jointSuspension2D = allWheelJoint.suspension;
        jointSuspension2D.angle = 90f;
        allWheelJoint.suspension = jointSuspension2D;
      }
      for (int index = 0; index < this.nonDrivenWheels.Length; ++index)
      {
        WheelJoint2D allWheelJoint = this.allWheelJoints[index];
        JointSuspension2D jointSuspension2D = allWheelJoint.suspension;
        jointSuspension2D.angle = 90f;
        allWheelJoint.suspension = jointSuspension2D;
      }
    }

    [Serializable]
    public class TrackRollersData
    {
      public List<Transform> rollersList = new List<Transform>();
    }
  }
}
