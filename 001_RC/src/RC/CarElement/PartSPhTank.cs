/*
 * Tank part that adds its capacity to the level's energy totals when enabled and removes its share
 * when disabled. WasCalculate ensures each enable is undone at most once.
 */
namespace RC.CarElement
{
    using UnityEngine;

    public class PartSPhTank : PartSpecialPhysics
    {
        [SerializeField]
        private PartSPrTank partSPrTank;

        protected override void MakePartEnable()
        {
            base.MakePartEnable();

            var capacity = partSPrTank.Properties.Capacity;
            CoreData.CurrentLevel.energyLimit += capacity;
            CoreData.CurrentLevel.energyRealLimit += capacity;
            //Добавили ранее отобранную энергию для кэширования, см. MakePartDisable()
            CoreData.CurrentLevel.energy += capacity;
            partSPrTank.WasCalculate = true;
        }

        protected override void MakePartDisable()
        {
            base.MakePartDisable();
            if (CoreData.CurrentLevel != null && partSPrTank.WasCalculate)
            {
                var capacity = partSPrTank.Properties.Capacity;
                var batteryCount = RoverImpact.GetCountOfActivePart(CoreDataShop.PartType.battery_base) + RoverImpact.GetCountOfActivePart(CoreDataShop.PartType.battery_accumulator) + RoverImpact.GetCountOfActivePart(CoreDataShop.PartType.battery_starterpack) + RoverImpact.GetCountOfActivePart(CoreDataShop.PartType.battery_carbon);
                // With no active battery of the four listed types, energy is zeroed. Otherwise it
                // is cut by the tank's share of the real limit. For example, energy 80,
                // energyRealLimit 200 and capacity 50 give 80 - 80 * 0.25 = 60. The limit then
                // drops to 150, and the Min keeps 60.
                if (batteryCount == 0)
                    CoreData.CurrentLevel.energy = 0;
                else
                    CoreData.CurrentLevel.energy -= CoreData.CurrentLevel.energy * (capacity / CoreData.CurrentLevel.energyRealLimit);
                CoreData.CurrentLevel.energyRealLimit -= capacity;
                CoreData.CurrentLevel.energy = Mathf.Min(CoreData.CurrentLevel.energy, CoreData.CurrentLevel.energyRealLimit);

                partSPrTank.WasCalculate = false;
            }
        }
    }
}
