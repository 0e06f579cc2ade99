/*
 * Turns Halloween boxes into a weighted random reward when the base loot raises its activation
 * event. The cached loot type picks one of two weight tables, and a roll selects pumpkin, bomb,
 * one of two coin ranges or clothing. Outside the running state the box shows a fake pumpkin icon
 * instead. Rewards change the icon, coin label and level totals, or show a bomb at the loot's
 * spot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RC
{
    public class HalloweenLoot : BaseLoot
    {
        [SerializeField]
        private Transform bombContainer;

        enum TypeOfHalloweenBox
        {
            None,
            Pumpkin,
            Bomb,
            Coins1,
            Coins2,
            Cloth
        }

        /// <summary>
        /// Sprite id shown for the pumpkin result and when equipment can't be granted.
        /// </summary>
        private readonly int FAKE_PUMKIN_ICON = 324;

        /// <summary>
        /// Weights total 14: pumpkin and small coins 5 each, bomb and cloth 2 each; large coins
        /// never come up.
        /// </summary>
        private Dictionary<TypeOfHalloweenBox, int> halloweenBox1 = new Dictionary<TypeOfHalloweenBox, int>() 
        { 
            {TypeOfHalloweenBox.Pumpkin, 5},
            {TypeOfHalloweenBox.Bomb, 2},
            {TypeOfHalloweenBox.Coins1, 5},
            {TypeOfHalloweenBox.Coins2, 0},
            {TypeOfHalloweenBox.Cloth, 2},
        };
        /// <summary>
        /// Weights total 20 and favour clothing at 8; small coins never come up.
        /// </summary>
        private Dictionary<TypeOfHalloweenBox, int> halloweenBox2 = new Dictionary<TypeOfHalloweenBox, int>() 
        { 
            {TypeOfHalloweenBox.Pumpkin, 5},
            {TypeOfHalloweenBox.Bomb, 2},
            {TypeOfHalloweenBox.Coins1, 0},
            {TypeOfHalloweenBox.Coins2, 5},
            {TypeOfHalloweenBox.Cloth, 8},
        };

        private void OnEnable()
        {
            LootWasActivated += LootWasActivatedAction;
        }

        protected override void Start()
        {
            base.Start();
        }

        private void OnDisable()
        {
            LootWasActivated -= LootWasActivatedAction;
        }

        void LootWasActivatedAction()
        {
            // Stays None for any other loot type, which then matches no reward case.
            var typeOfHalloweenBox = TypeOfHalloweenBox.None;

            switch (lootTypeCash)
            {
                case LootType.HalloweenBox1:
                    typeOfHalloweenBox = GetLootType(halloweenBox1);
                    break;
                case LootType.HalloweenBox2:
                    typeOfHalloweenBox = GetLootType(halloweenBox2);
                    break;
            }


            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("Halloweenloot.LootWasActivatedAction : LootType: " + lootTypeCash.ToString() + " boxType: " + typeOfHalloweenBox.ToString());
            }


            // The roll above has already run, so a cloth weight may be zeroed even when the reward
            // becomes a fake pumpkin.
            if (CoreData.gameState != CoreData.GameState.gameRuning)
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log("Halloweenloot.LootWasActivatedAction : GameState: " + CoreData.gameState + " FakeLoot");
                }

                FakePumkin();
                return;
            }

            switch (typeOfHalloweenBox)
            {
                case TypeOfHalloweenBox.Pumpkin:
                    FakePumkin();
                    break;
                case TypeOfHalloweenBox.Bomb:
                    TurnOnBomb();
                    break;
                case TypeOfHalloweenBox.Coins1:
                    // Integer Random.Range excludes its max, so Coins1 gives 1 to 5 multiples and
                    // Coins2 gives 5 to 10.
                    int countOfCoins = Random.Range(1, 6);
                    AddCoins(CoreDataShop.COINS_FOR_HLOOT * countOfCoins);
                    break;
                case TypeOfHalloweenBox.Coins2:
                    countOfCoins = Random.Range(5, 11);
                    AddCoins(CoreDataShop.COINS_FOR_HLOOT * countOfCoins);
                    break;
                case TypeOfHalloweenBox.Cloth:
                    AddEquipment();
                    break;
        }
    }
        TypeOfHalloweenBox GetLootType(Dictionary<TypeOfHalloweenBox, int> halloweenBox)
        {
            // Once every Halloween item is owned, clothing weight is set to zero in this table for
            // good, shifting the odds to the rest.
            if (CoreDataShop.AllEquipmentWasPurchased(CoreDataShop.HalloweenEquipment) &&
                halloweenBox.ContainsKey(TypeOfHalloweenBox.Cloth))
            {
                halloweenBox[TypeOfHalloweenBox.Cloth] = 0;
            }

            int fullBoxSize = 0;
            foreach (var item in halloweenBox)
            {
                fullBoxSize += item.Value;
            }
            // Cumulative pick in enumeration order, e.g. table 1 totals 14. A roll of 8 passes
            // Pumpkin (5) leaving 3, then passes Bomb (2) leaving 1, and lands on Coins1.
            int value = Random.Range(1, fullBoxSize + 1);

            foreach (var item in halloweenBox)
            {
                if (value <= item.Value)
                {
                    return item.Key;
                }
                else
                {
                    value -= item.Value;
                }
            }

            // Reached only if every weight is zero: the roll is then 1 and no entry qualifies.
            return TypeOfHalloweenBox.None;
        }

        void AddCoins(int countOfCoins)
        {
            if (CoreData.gameState != CoreData.GameState.gameRuning)
            {
                return;
            }

            // Applies CoeffCoins, then doubles for an active loot doubling event, e.g. 100 coins
            // at 1.5 give 150, and 300 under the event.
            countOfCoins = (int)(CoeffCoins * countOfCoins);

            if (GameEventsData.SomeGameEventIsActive)
            {
                DataItem.GameEvent evnt = GameEventsData.ActiveGameEvent;


                if ((evnt.CurrentEventTarget == DataItem.GameEvent.EventTarget.Loots)
                && (evnt.CurrentEventType == DataItem.GameEvent.EventType.DoubleCount))
                {
                    countOfCoins *= 2;
                }
            }

            coinsCoutMesh.gameObject.SetActive(true);
            coinsCoutMesh.text = "+" + TextFormatter.FormatNumber(countOfCoins);
            coinsCoutMesh.Commit();
            icon.SetSprite(67);
            CoreData.CurrentLevel.addCoin(countOfCoins);
            CoreData.CurrentLevel.totalCoinsCollected += countOfCoins;
        }

        void FakePumkin()
        {
            icon.SetSprite(FAKE_PUMKIN_ICON);
        }

        void AddEquipment()
        {
            int tryCount = 0;
            int equipmentId = 0;
            do
            {
                int value = Random.Range(0, CoreDataShop.HalloweenEquipment.Count);
                equipmentId = CoreDataShop.HalloweenEquipment[value];
                tryCount++;
            }
            while (CoreDataShop.EquipmentWasPurchased(equipmentId) || tryCount <= CoreDataShop.HalloweenEquipment.Count);

            // An id of 0 or a failed purchase falls back to the fake pumpkin icon.
            if (equipmentId != 0)
            {
                bool purchaseWasSuccess = CoreDataShop.PurchaseEquipment(equipmentId);
                if (purchaseWasSuccess == true)
                {
                    icon.SetSprite(equipmentId);
                    return;
                }
            }

            icon.SetSprite(FAKE_PUMKIN_ICON);
        }

        void TurnOnBomb()
        {
            icon.color = ColorPresets.TRANSPARENT;
            glow.color = ColorPresets.TRANSPARENT;
            // The bomb moves to the loot's parent and position while the box graphics turn
            // transparent.
            bombContainer.parent = lootTransform.parent;
            bombContainer.position = lootTransform.position;
            bombContainer.gameObject.SetActive(true);
        }
    }
}
