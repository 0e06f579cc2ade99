/*
 * Holds a gyro part's serialized integer max and power values and scales them by upgrades and
 * percentage buffs. Upgrades add upgradeCoeff times the part level to both fields; buffs add a
 * truncated percentage of each.
 */
using System;
using UnityEngine;

namespace RC.CarElement
{
  public class PartSPrGyro : PartSpecialProperties
  {
    [SerializeField]
    private PartSPrGyro.GyroSpecialProperties properties;
    [SerializeField]
    private PartSPrGyro.GyroSpecialProperties upgradeCoeff;

    public PartSPrGyro.GyroSpecialProperties Properties
    {
      get
      {
        return this.properties;
      }
    }

    public override void UpgradeSpecialProperties(int partLevel)
    {
      // Max 100 and power 20 with coefficients 10 and 2 at level 3 become 130 and 26.
      this.properties += this.upgradeCoeff * partLevel;
    }

    public override void BuffForSpecialProperties(float buffCoeff)
    {
      // buffCoeff is a percentage and each increase is cast to int, truncating toward zero: with
      // buffCoeff 10, Max 150 gains 15, but Power 7 would gain 0.7, truncated to 0, so it stays 7.
      float buffShare = 0.01f * buffCoeff;
      PartSPrGyro.GyroSpecialProperties properties = this.properties;
      properties.Max = this.properties.Max + (int) (this.properties.Max * buffShare);
      properties.Power = this.properties.Power + (int) (this.properties.Power * buffShare);
      // The struct is edited as a local copy and assigned back whole.
      this.properties = properties;
    }

    [Serializable]
    public struct GyroSpecialProperties
    {
      [SerializeField]
      private int max;
      [SerializeField]
      private int power;

      public GyroSpecialProperties(int max, int power)
      {
        this.max = max;
        this.power = power;
      }

      public int Max
      {
        get
        {
          return this.max;
        }
        set
        {
          this.max = value;
        }
      }

      public int Power
      {
        get
        {
          return this.power;
        }
        set
        {
          this.power = value;
        }
      }

      public static PartSPrGyro.GyroSpecialProperties operator +(PartSPrGyro.GyroSpecialProperties v1, PartSPrGyro.GyroSpecialProperties v2)
      {
        return new PartSPrGyro.GyroSpecialProperties(v1.Max + v2.Max, v1.Power + v2.Power);
      }

      public static PartSPrGyro.GyroSpecialProperties operator *(PartSPrGyro.GyroSpecialProperties v1, int v2)
      {
        return new PartSPrGyro.GyroSpecialProperties(v1.Max * v2, v1.Power * v2);
      }

      public override string ToString()
      {
        return string.Concat(new object[5]
        {
          (object) "GyroSpecialProperties (Max: ",
          (object) this.max,
          (object) " power",
          (object) this.power,
          (object) ")"
        });
      }
    }
  }
}
