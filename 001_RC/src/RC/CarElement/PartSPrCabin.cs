/*
 * Serialized configuration for a cabin part: references to head fire particles, a rudder hinge
 * joint and a roof joint, a consumption value that grows with upgrades, and a separate set of gyro
 * values with an EnableSPhGiro switch. Only the consumption properties change through
 * UpgradeSpecialProperties; BuffForSpecialProperties has an empty body, so buffs leave the cabin
 * untouched.
 */
using System;
using UnityEngine;

namespace RC.CarElement
{
  public class PartSPrCabin : PartSpecialProperties
  {
    [SerializeField]
    private GameObject headFireParticles;
    [SerializeField]
    private HingeJoint2D rudderHingtJoint;
    [SerializeField]
    private RoofJoint _roofJoint;
    [SerializeField]
    private PartSPrCabin.CabinSpecialProperties properties;
    [SerializeField]
    private PartSPrCabin.CabinSpecialProperties upgradeCoeff;
    /// <summary>
    /// Public switch; no code in this class acts on it.
    /// </summary>
    public bool EnableSPhGiro;
    /// <summary>
    /// Uses the gyro part's value type but is neither upgraded nor buffed here, so it keeps its
    /// serialized values.
    /// </summary>
    [SerializeField]
    private PartSPrGyro.GyroSpecialProperties gyroProperties;

    public HingeJoint2D RudderHingtJoint
    {
      get
      {
        return this.rudderHingtJoint;
      }
      set
      {
        this.rudderHingtJoint = value;
      }
    }

    public GameObject HeadFireParticles
    {
      get
      {
        return this.headFireParticles;
      }
      set
      {
        this.headFireParticles = value;
      }
    }

    public RoofJoint roofJoint
    {
      get
      {
        return this._roofJoint;
      }
      set
      {
        this._roofJoint = value;
      }
    }

    public PartSPrCabin.CabinSpecialProperties Properties
    {
      get
      {
        return this.properties;
      }
    }

    public PartSPrGyro.GyroSpecialProperties GyroProperties
    {
      get
      {
        return this.gyroProperties;
      }
    }

    public override void UpgradeSpecialProperties(int partLevel)
    {
      // Consumption 1.5 with a coefficient of 0.5 at level 2 becomes 2.5; each call adds again.
      this.properties += this.upgradeCoeff * partLevel;
    }

    public override void BuffForSpecialProperties(float buffCoeff)
    {
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void OnRoofStateChanged(bool state)
    {
    }

    [Serializable]
    public struct CabinSpecialProperties
    {
      [SerializeField]
      private float consumption;

      public CabinSpecialProperties(float consumption)
      {
        this.consumption = consumption;
      }

      public float Consumption
      {
        get
        {
          return this.consumption;
        }
        set
        {
          this.consumption = value;
        }
      }

      /// <summary>
      /// Adds the two consumptions, while * scales by the integer level.
      /// </summary>
      public static PartSPrCabin.CabinSpecialProperties operator +(PartSPrCabin.CabinSpecialProperties v1, PartSPrCabin.CabinSpecialProperties v2)
      {
        return new PartSPrCabin.CabinSpecialProperties(v1.Consumption + v2.Consumption);
      }

      public static PartSPrCabin.CabinSpecialProperties operator *(PartSPrCabin.CabinSpecialProperties v1, int v2)
      {
        return new PartSPrCabin.CabinSpecialProperties(v1.Consumption * (float) v2);
      }

      public override string ToString()
      {
        return "CabinSpecialProperties (Consumption: " + (object) this.consumption + ")";
      }
    }
  }
}
