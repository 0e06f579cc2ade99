/*
 * Holds a buff part's serialized settings, a list of part categories and a buff effect value,
 * along with a gas particle system and a roller transform exposed through properties. Upgrades add
 * upgradeCoeff's effect times the part level, and BuffForSpecialProperties raises the effect by a
 * percentage; in both cases the category list of the current properties is kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RC.CarElement
{
  public class PartSPrBuff : PartSpecialProperties
  {
    [SerializeField]
    private ParticleSystem gasParticle;
    [SerializeField]
    private Transform roller;
    [SerializeField]
    private PartSPrBuff.BuffSpecialProperties properties;
    [SerializeField]
    private PartSPrBuff.BuffSpecialProperties upgradeCoeff;
    private bool wasCalculate;

    public ParticleSystem GasParticle
    {
      get
      {
        return this.gasParticle;
      }
      set
      {
        this.gasParticle = value;
      }
    }

    public Transform Roller
    {
      get
      {
        return this.roller;
      }
      set
      {
        this.roller = value;
      }
    }

    public PartSPrBuff.BuffSpecialProperties Properties
    {
      get
      {
        return this.properties;
      }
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

    public override void UpgradeSpecialProperties(int partLevel)
    {
      // Effect 5, coefficient 2 and level 3 give 5 + 6 = 11; a null category list comes back as a
      // new empty list because the operators read PartCategories.
      this.properties += this.upgradeCoeff * partLevel;
    }

    public override void BuffForSpecialProperties(float buffCoeff)
    {
      // buffCoeff is a percentage: 20 gives a share of 0.2, so an effect of 10 becomes 12, and
      // repeated calls compound.
      float buffShare = 0.01f * buffCoeff;
      PartSPrBuff.BuffSpecialProperties properties = this.properties;
      properties.BuffEffect = this.properties.BuffEffect + this.properties.BuffEffect * buffShare;
      this.properties = properties;
    }

    [Serializable]
    public struct BuffSpecialProperties
    {
      [SerializeField]
      private List<CoreDataShop.PartCategory> partCategories;
      [SerializeField]
      private float buffEffect;

      public BuffSpecialProperties(List<CoreDataShop.PartCategory> partCategories, float buffEffect)
      {
        this.partCategories = partCategories;
        this.buffEffect = buffEffect;
      }

      public List<CoreDataShop.PartCategory> PartCategories
      {
        get
        {
          // Lazily creates an empty list on the struct value the getter runs on.
          if (this.partCategories == null)
            this.partCategories = new List<CoreDataShop.PartCategory>();
          return this.partCategories;
        }
        set
        {
          this.partCategories = value;
        }
      }

      public float BuffEffect
      {
        get
        {
          return this.buffEffect;
        }
        set
        {
          this.buffEffect = value;
        }
      }

      public static PartSPrBuff.BuffSpecialProperties operator +(PartSPrBuff.BuffSpecialProperties v1, PartSPrBuff.BuffSpecialProperties v2)
      {
        return new PartSPrBuff.BuffSpecialProperties(v1.PartCategories, v1.BuffEffect + v2.BuffEffect);
      }

      public static PartSPrBuff.BuffSpecialProperties operator *(PartSPrBuff.BuffSpecialProperties v1, int v2)
      {
        return new PartSPrBuff.BuffSpecialProperties(v1.PartCategories, v1.BuffEffect * (float) v2);
      }

      public override string ToString()
      {
        // The list is concatenated as an object, so its own ToString appears rather than its
        // items.
        return string.Concat(new object[5]
        {
          (object) "BuffSpecialProperties (PartCategories: ",
          (object) this.partCategories,
          (object) "BuffEffect: ",
          (object) this.buffEffect,
          (object) ")"
        });
      }
    }
  }
}
