/*
 * Holds a box part's serialized special properties, a single destroyable flag, plus a WasCalculate
 * flag that callers can read and set. UpgradeSpecialProperties combines properties with
 * upgradeCoeff through the struct's operators, but + keeps the left operand's flag and * ignores
 * the level, so an upgrade leaves Destroyable as it was.
 */
using System;
using UnityEngine;

namespace RC.CarElement
{
  public class PartSPrBox : PartSpecialProperties
  {
    [SerializeField]
    private PartSPrBox.BoxSpecialProperties properties;
    [SerializeField]
    private PartSPrBox.BoxSpecialProperties upgradeCoeff;
    /// <summary>
    /// Plain flag with no logic attached here; it is read and written only through WasCalculate.
    /// </summary>
    private bool wasCalculate;

    public PartSPrBox.BoxSpecialProperties Properties
    {
      get
      {
        return this.properties;
      }
    }

    public override void UpgradeSpecialProperties(int partLevel)
    {
      this.properties += this.upgradeCoeff * partLevel;
    }

    public bool WasCalculate
    {
      get
      {
        return this.wasCalculate;
      }
      set
      {
        this.wasCalculate = value;
      }
    }

    [Serializable]
    public struct BoxSpecialProperties
    {
      [SerializeField]
      private bool destroyable;

      public BoxSpecialProperties(bool destroyable)
      {
        this.destroyable = destroyable;
      }

      public bool Destroyable
      {
        get
        {
          return this.destroyable;
        }
        set
        {
          this.destroyable = value;
        }
      }

      public static PartSPrBox.BoxSpecialProperties operator +(PartSPrBox.BoxSpecialProperties v1, PartSPrBox.BoxSpecialProperties v2)
      {
        return new PartSPrBox.BoxSpecialProperties(v1.destroyable);
      }

      public static PartSPrBox.BoxSpecialProperties operator *(PartSPrBox.BoxSpecialProperties v1, int v2)
      {
        return new PartSPrBox.BoxSpecialProperties(v1.destroyable);
      }

      public override string ToString()
      {
        return "GyroSpecialProperties (Max: )";
      }
    }
  }
}
