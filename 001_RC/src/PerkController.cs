/*
 * Applies perks from equipped items when a rover is built, and undoes some of them when this
 * component is disabled. Awake fills three tables that map equipment ids to perk methods, and
 * OnEnable subscribes startPerks to RoverBuilder.OnRoverIsBuilding. On each build, startPerks
 * first runs the mode-independent perks for the active equipment ids, then runs the start perks,
 * but only in Normal or Tournament mode. OnDisable unsubscribes and runs the end perks for the
 * active ids in any game mode. Perks change shared static state, such as BaseLoot.CoeffCoins,
 * AudioManager.PlayAnywayFlightFx and CoreData.CurrentLevel energy, or components on
 * RoverImpact.AllRoverParts.
 */
using UnityEngine;
using System.Collections.Generic;
using RC;
using RC.CarElement;
using RC.DataItem;
using RC.RoverPart;

public class PerkController : MonoBehaviour
{
  /// <summary>
  /// Used as the colour-over-lifetime of exhaust gas particles by the black and halloween cockpit
  /// perks.
  /// </summary>
  [SerializeField]
  private Gradient gradient;

  private const float HI_TECH_COCKPIT_PERK_COEFF = 10f;
  private const float BLACK_COCKPIT_PERK_COEFF = 10f;

  private delegate void Perk();
  /// <summary>
  /// Keyed by equipment id. Dictionary.Add throws on a duplicate key, so each id can appear only
  /// once in each table, but several ids may share a method, as 262 and 645 do.
  /// </summary>
  private Dictionary<int, Perk> equipmentStartPerks = new Dictionary<int, Perk>();
  private Dictionary<int, Perk> equipmentGameModeIndependendStartPerks = new Dictionary<int, Perk>();
  /// <summary>
  /// Each end perk here resets what the start perk with the same id changed: coin coefficient back
  /// to 1, flight FX off, roof off.
  /// </summary>
  private Dictionary<int, Perk> equipmentEndPerks = new Dictionary<int, Perk>();

  private void Awake()
  {
    equipmentStartPerks.Add(200, new Perk(blackCockpitStartPerk));
    equipmentStartPerks.Add(262, new Perk(starterCockpitPerk));
    equipmentStartPerks.Add(242, new Perk(carbonCockpitStartPerk));
    equipmentStartPerks.Add(181, new Perk(hiTechCockpitPerk));
    equipmentStartPerks.Add(95, new Perk(santaCockpitStartPerk));
    equipmentStartPerks.Add(556, new Perk(bigFootCockpitPerk));
		equipmentStartPerks.Add(611, new Perk(halloweenCockpitStartPerk));
		equipmentStartPerks.Add(645, new Perk(starterCockpitPerk));
		equipmentGameModeIndependendStartPerks.Add(612, new Perk(halloweenHelmetPerk));

		equipmentEndPerks.Add(242, new Perk(carbonCockpitEndPerk));
    equipmentEndPerks.Add(95, new Perk(santaCockpitEndPerk));
    equipmentEndPerks.Add(556, new Perk(bigFootCockpitEndPerk));
  }

  private void OnEnable()
  {
    RoverBuilder.OnRoverIsBuilding += startPerks;
  }

  private void OnDisable()
  {
    RoverBuilder.OnRoverIsBuilding -= startPerks;

    // End perks run whenever the id is equipped, even if the game mode skipped its start perk;
    // they only write default values.
    foreach (var equipmentId in CoreDataShop.ActiveEquipmentPack)
    {
      var equipId = equipmentId.Value;
      
      if (equipmentEndPerks.ContainsKey(equipId))
      {
        var perk = equipmentEndPerks[equipId];
        
        perk();
      }
    }
  }

  private void startPerks()
  {
    foreach (var equipmentId in CoreDataShop.ActiveEquipmentPack)
    {
      var equipId = equipmentId.Value;

      // Ids in this table apply in every game mode and run before the mode check below.
      if (equipmentGameModeIndependendStartPerks.ContainsKey(equipId))
      {
        var perk = equipmentGameModeIndependendStartPerks[equipId];

        perk();
      }
    }

    // In any mode other than Normal or Tournament the method stops here, so of the shown ids only
    // 612 takes effect there.
    if (CoreData.gameMode.Id != CoreData.GameModeId.Normal && CoreData.gameMode.Id != CoreData.GameModeId.Tournament)
    {
      return;
    }

    foreach (var equipmentId in CoreDataShop.ActiveEquipmentPack)
    {
      var equipId = equipmentId.Value;
      
      if (equipmentStartPerks.ContainsKey(equipId))
      {
        var perk = equipmentStartPerks[equipId];
        
        perk();
      }
    }
  }

  private void blackCockpitStartPerk()
  {
    // Every exhaust part gets the gradient tint, white start colour and a buff with coefficient
    // 10, not just the first one found.
    foreach (var part in RoverImpact.AllRoverParts)
    {
      if (part.Info.Type == CoreDataShop.PartType.exhaust)
      {
        var exhaust = part.GetComponent<PartSPrBuff>();
        var cGas = exhaust.GasParticle.colorOverLifetime;

        cGas.enabled = true;
        cGas.color = new ParticleSystem.MinMaxGradient(this.gradient);
        exhaust.GasParticle.startColor = Color.white;
        
        exhaust.BuffForSpecialProperties(BLACK_COCKPIT_PERK_COEFF);
      }
    }
  }

	private void halloweenCockpitStartPerk()
	{
		foreach (var part in RoverImpact.AllRoverParts)
		{
			if (part.Info.Type == CoreDataShop.PartType.exhaust)
			{
				var exhaust = part.GetComponent<PartSPrBuff>();
				var cGas = exhaust.GasParticle.colorOverLifetime;

				cGas.enabled = true;
				cGas.color = new ParticleSystem.MinMaxGradient(this.gradient);
				exhaust.GasParticle.startColor = Color.white;

				exhaust.BuffForSpecialProperties(BLACK_COCKPIT_PERK_COEFF);
			}
		}
	}

	/// <summary>
	/// Acts only on the first cabin part found, then breaks out of the loop.
	/// </summary>
	private void starterCockpitPerk()
  {
    foreach (var part in RoverImpact.AllRoverParts)
    {
      if (part.Info.Type == CoreDataShop.PartType.cabin)
      {
        var cockpit = part.GetComponent<PartSPrCabin>();

        cockpit.EnableSPhGiro = true;

        break;
      }
    }
  }

  private void bigFootCockpitPerk()
  {
    foreach (var part in RoverImpact.AllRoverParts)
    {
      if (part.Info.Type == CoreDataShop.PartType.cabin)
      {
        var cockpit = part.GetComponent<PartSPrCabin>();

        cockpit.roofJoint.SwitchRoof(true);

        break;
      }
    }
  }

	private void halloweenHelmetPerk()
	{
		foreach (var part in RoverImpact.AllRoverParts)
		{
			if (part.Info.Type == CoreDataShop.PartType.cabin)
			{
				var cockpit = part.GetComponent<PartSPrCabin>();

				cockpit.HeadFireParticles.SetActive(true);

				break;
			}
		}
	}

	private void carbonCockpitStartPerk()
  {
    // Doubles the coin coefficient; carbonCockpitEndPerk sets it back to 1 on disable.
    BaseLoot.CoeffCoins = 2f;
  }

  private void hiTechCockpitPerk()
  {
    // Buffs every battery-type part (base, accumulator, carbon) with coefficient 10.
    foreach (var part in RoverImpact.AllRoverParts)
    {
      if (part.Info.Type == CoreDataShop.PartType.battery_base
				  || part.Info.Type == CoreDataShop.PartType.battery_accumulator
				  || part.Info.Type == CoreDataShop.PartType.battery_carbon)
			{
        var tank = part.GetComponent<PartSPrTank>();

        tank.BuffForSpecialProperties(HI_TECH_COCKPIT_PERK_COEFF);
      }
    }

		// Scales the current level's energy values in place, e.g. energy 100 becomes 110.
		CoreData.CurrentLevel.energyRealLimit *= 1.1f;
		CoreData.CurrentLevel.energyLimit *= 1.1f;
		CoreData.CurrentLevel.energy *= 1.1f;
  }

  private void santaCockpitStartPerk()
  {
    // Turned off again by santaCockpitEndPerk.
    AudioManager.PlayAnywayFlightFx = true;
  }

  private void carbonCockpitEndPerk()
  {
    BaseLoot.CoeffCoins = 1f;
  }

  private void santaCockpitEndPerk()
  {
    AudioManager.PlayAnywayFlightFx = false;
  }

  private void bigFootCockpitEndPerk()
  {
    foreach (var part in RoverImpact.AllRoverParts)
    {
      // Skips null entries in AllRoverParts before reading their type.
      if (part != null && part.Info.Type == CoreDataShop.PartType.cabin)
      {
        var cockpit = part.GetComponent<PartSPrCabin>();
        
        cockpit.roofJoint.SwitchRoof(false);
        
        break;
      }
    }
  }
}
