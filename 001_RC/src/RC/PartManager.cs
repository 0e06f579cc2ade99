/*
 * Indexes the serialized part prefabs by type on Awake and provides lookups by type.
 * loadPartsToDictionary keeps one prefab per type. updateDataInCoreDataShop then registers each
 * non-cabin type under its shop category in GamePartData.AllParts and makes sure it has an entry
 * in GamePartData.UserParts. Lookups return null for unknown types, and the cockpit mass limit is
 * read from the equipped cockpit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RC.CarElement;
using RC.DataItem;
using RC.RoverPart;

namespace RC
{
  public sealed class PartManager : MonoBehaviour
  {
    #region Private delcarations

    [SerializeField]
    private Part[] parts;

    private Dictionary<CoreDataShop.PartType, Part> allParts = new Dictionary<CoreDataShop.PartType, Part>();

    #endregion

    #region Unity handlers

    private void Awake()
    {
      this.loadData();
    }

    #endregion

    #region Public functions

    /// <summary>
    /// Returns 0 when no cockpit is equipped; otherwise returns the MassLimit of that equipment
    /// entry in AllEquipComplect.
    /// </summary>
    public float UserCockpitMassLimit()
    {
      float massLimit = 0;

      if (CoreDataShop.ActiveEquipmentPack.ContainsKey(CoreDataShop.EquipmentPackType.cockpit))
      {
        var equipId = CoreDataShop.ActiveEquipmentPack[CoreDataShop.EquipmentPackType.cockpit];

        massLimit = CoreDataShop.AllEquipComplect[equipId].MassLimit;
      }

      return massLimit;
    }

    public PartProperties GetPartProperties(CoreDataShop.PartType partType)
    {
      return (allParts.ContainsKey(partType)) ? allParts[partType].Properties : null;
    }

    public Part GetPartPref(CoreDataShop.PartType partType)
    {
      return (allParts.ContainsKey(partType)) ? allParts[partType] : null;
    }

    #endregion

    #region Private functions

    private void loadData()
    {
      this.loadPartsToDictionary();
      this.updateDataInCoreDataShop();
    }


    private void loadPartsToDictionary()
    {
      for (int i = 0; i < parts.Length; i++)
      {
        // If two prefabs share a type, the first one in the array wins and later ones are ignored.
        if (!allParts.ContainsKey(parts[i].Info.Type))
        {
          allParts.Add(parts[i].Info.Type, parts[i]);
        }
      }
    }

    private void updateDataInCoreDataShop()
    {
      foreach (var pair in this.allParts)
      {
        if (pair.Key == CoreDataShop.PartType.cabin)
        {
          continue; //cabin doesnt require to be updated
        }

        var part = pair.Value;

        // Types not listed in CoreDataShop.AllParts get no category entry but still get a
        // UserParts count below.
        if (CoreDataShop.AllParts.ContainsKey(part.Info.Type))
        {
          var category = CoreDataShop.AllParts[part.Info.Type].Category;

          if (!GamePartData.AllParts.ContainsKey(category))
          {
            // Adding a type twice is guarded on both branches, so running this again does not
            // duplicate entries.
            GamePartData.AllParts.Add(category, new List<CoreDataShop.PartType> { part.Info.Type });
          }
          else
          {
            if (!GamePartData.AllParts[category].Contains(part.Info.Type))
            {
              GamePartData.AllParts[category].Add(part.Info.Type);
            }
          }
        }

        if (!GamePartData.UserParts.ContainsKey(part.Info.Type))
        {
          // New types start with a count of 0; existing counts are left unchanged.
          GamePartData.UserParts.Add(part.Info.Type, 0);
        }
      }
    }

    #endregion
  }
}
