/*
 * Serialized configuration for a generator part: four transforms for the wheel, engine, background
 * and anchor, a reconsumption and capacity pair that grows with upgrades, and a set of wheel
 * suspension limits. Upgrades add upgradeCoeff times the part level to both numbers. The
 * suspension set is a class, so SuspensionProperties hands out the stored instance and its setters
 * change the part's own settings, unlike the struct properties, which are returned as copies.
 */
using System;
using UnityEngine;

namespace RC.CarElement
{
  public class PartSPrGenerator : PartSpecialProperties
  {
    [SerializeField]
    private Transform wheelTransform;
    [SerializeField]
    private Transform engineTransform;
    [SerializeField]
    private Transform bgTransform;
    [SerializeField]
    private Transform anchorWheelTransform;
    [SerializeField]
    private PartSPrGenerator.DynamoSpecialProperties properties;
    [SerializeField]
    private PartSPrGenerator.WheelSuspensionProperties suspensionProperties;
    [SerializeField]
    private PartSPrGenerator.DynamoSpecialProperties upgradeCoeff;

    public Transform WheelTransform
    {
      get
      {
        return this.wheelTransform;
      }
      set
      {
        this.wheelTransform = value;
      }
    }

    public Transform EngineTransform
    {
      get
      {
        return this.engineTransform;
      }
      set
      {
        this.engineTransform = value;
      }
    }

    public Transform BgTransform
    {
      get
      {
        return this.bgTransform;
      }
      set
      {
        this.bgTransform = value;
      }
    }

    public Transform AnchorWheelTransform
    {
      get
      {
        return this.anchorWheelTransform;
      }
      set
      {
        this.anchorWheelTransform = value;
      }
    }

    public PartSPrGenerator.DynamoSpecialProperties Properties
    {
      get
      {
        return this.properties;
      }
    }

    public PartSPrGenerator.WheelSuspensionProperties SuspensionProperties
    {
      get
      {
        return this.suspensionProperties;
      }
    }

    public override void UpgradeSpecialProperties(int partLevel)
    {
      // Reconsumption 0.2 and capacity 100 with coefficients 0.05 and 10 at level 3 become 0.35
      // and 130.
      this.properties += this.upgradeCoeff * partLevel;
    }

    [Serializable]
    public struct DynamoSpecialProperties
    {
      [SerializeField]
      private float reconsumption;
      /// <summary>
      /// An integer, so upgrade multiplication and addition keep it a whole number.
      /// </summary>
      [SerializeField]
      private int capacity;

      public DynamoSpecialProperties(float reconsumption, int capacity)
      {
        this.reconsumption = reconsumption;
        this.capacity = capacity;
      }

      public float Reconsumption
      {
        get
        {
          return this.reconsumption;
        }
        set
        {
          this.reconsumption = value;
        }
      }

      public int Capacity
      {
        get
        {
          return this.capacity;
        }
        set
        {
          this.capacity = value;
        }
      }

      public static PartSPrGenerator.DynamoSpecialProperties operator +(PartSPrGenerator.DynamoSpecialProperties v1, PartSPrGenerator.DynamoSpecialProperties v2)
      {
        return new PartSPrGenerator.DynamoSpecialProperties(v1.Reconsumption + v2.Reconsumption, v1.Capacity + v2.Capacity);
      }

      public static PartSPrGenerator.DynamoSpecialProperties operator *(PartSPrGenerator.DynamoSpecialProperties v1, int v2)
      {
        return new PartSPrGenerator.DynamoSpecialProperties(v1.Reconsumption * (float) v2, v1.Capacity * v2);
      }

      public override string ToString()
      {
        return string.Concat(new object[5]
        {
          (object) "GeneratorSpecialProperties (Reconsumption: ",
          (object) this.reconsumption,
          (object) " Capacity",
          (object) this.capacity,
          (object) ")"
        });
      }
    }

    /// <summary>
    /// The defaults equal the initial values of PartSPhWheel's own suspension fields; in
    /// PartSPhWheel's use of values with these names, the free-zone pair bounds the offsets with no
    /// spring change, and the wheel positions mark where full stiffness is reached.
    /// </summary>
    [Serializable]
    public class WheelSuspensionProperties
    {
      [SerializeField]
      private float top_wheel_position = 0.5f;
      [SerializeField]
      private float bottom_wheel_position = -0.3f;
      [SerializeField]
      private float free_wheel_zone_top = 0.1f;
      [SerializeField]
      private float free_wheel_zone_bottom = -0.1f;
      [SerializeField]
      private float max_spring = 4.5f;
      [SerializeField]
      private float max_damper = 1f;

      public float TOP_WHEEL_POSITION
      {
        get
        {
          return this.top_wheel_position;
        }
        set
        {
          this.top_wheel_position = value;
        }
      }

      public float BOTTOM_WHEEL_POSITION
      {
        get
        {
          return this.bottom_wheel_position;
        }
        set
        {
          this.bottom_wheel_position = value;
        }
      }

      public float FREE_WHEEL_ZONE_TOP
      {
        get
        {
          return this.free_wheel_zone_top;
        }
        set
        {
          this.free_wheel_zone_top = value;
        }
      }

      public float FREE_WHEEL_ZONE_BOTTOM
      {
        get
        {
          return this.free_wheel_zone_bottom;
        }
        set
        {
          this.free_wheel_zone_bottom = value;
        }
      }

      public float MAX_SPRING
      {
        get
        {
          return this.max_spring;
        }
        set
        {
          this.max_spring = value;
        }
      }

      public float MAX_DAMPER
      {
        get
        {
          return this.max_damper;
        }
        set
        {
          this.max_damper = value;
        }
      }
    }
  }
}
