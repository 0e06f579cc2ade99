/*
 * Bundles rewards that GiveGift grants together: equipment packs, level unlocks, money and parts.
 * GetGiftSpritesIDs lists icon ids for them. Constructors fill any subset; fields left unset keep
 * their empty collections and a zero coin amount, which GiveGift skips. The wasGiven flag lives
 * only in this instance, so a fresh Gift with the same contents can be given again.
 */
using System.Collections.Generic;
using RC.Currency;
using UnityEngine;

namespace RC.DataItem
{
    //Gift is one time spoilt
    public class Gift
    {
        bool wasGiven = false;

        /// <summary>
        /// Only TOKENS has an icon id here, so money in any other currency adds no sprite.
        /// </summary>
        static Dictionary<CurrencyType, int> currencySprites = new Dictionary<CurrencyType, int>()
        {
            {CurrencyType.TOKENS, 108}
        };

        List<int> giftLevels = new List<int>();
        Dictionary<CoreDataShop.EquipmentPackType, int> giftEquipment = new Dictionary<CoreDataShop.EquipmentPackType, int>();
        List<CoreDataShop.PartType> giftParts = new List<CoreDataShop.PartType>();
        CurrencyItem giftMoney = new CurrencyItem(0, CurrencyType.COINS);

        public Gift()
        {

        }

        /// <summary>
        /// Arguments replace the empty defaults, so passing null makes GiveGift and
        /// GetGiftSpritesIDs throw on Count.
        /// </summary>
        public Gift(CurrencyItem giftMoney, List<int> giftLevels,
                    Dictionary<CoreDataShop.EquipmentPackType, int> giftEquipment, List<CoreDataShop.PartType> giftParts)
        {
            this.giftMoney = giftMoney;
            this.giftLevels = giftLevels;
            this.giftEquipment = giftEquipment;
            this.giftParts = giftParts;
        }

        public Gift(CurrencyItem giftMoney)
        {
            this.giftMoney = giftMoney;
        }

        public Gift(List<int> giftLevels)
        {
            this.giftLevels = giftLevels;
        }

        public Gift(Dictionary<CoreDataShop.EquipmentPackType, int> giftEquipment)
        {
            this.giftEquipment = giftEquipment;
        }

        public Gift(List<CoreDataShop.PartType> giftParts)
        {
            this.giftParts = giftParts;
        }

        //---------------------------------------------------

        public bool GiftGiven
        {
            get
            {
                return wasGiven;
            }
        }

        public CurrencyItem GiftMoney
        {
            get
            {
                return giftMoney;
            }
        }

        public Dictionary<CoreDataShop.EquipmentPackType, int> GiftEquipment
        {
            get
            {
                return giftEquipment;
            }
        }

        public List<CoreDataShop.PartType> GiftParts
        {
            get
            {
                return giftParts;
            }
        }

        //-------------------------------------------------------

        public void GiveGift()
        {
            if (wasGiven) return;
            if (giftEquipment.Count != 0)
            {
                // The value is used both as the equipment to purchase and as the id activated for
                // its pack type key.
                foreach (KeyValuePair<CoreDataShop.EquipmentPackType, int> entry in giftEquipment)
                {
                    CoreDataShop.PurchaseEquipment(entry.Value);
                    CoreDataShop.ActivateEquipmentPack(entry.Key, entry.Value);
                }
            }

            if (giftLevels.Count != 0)
            {
                foreach (int levelID in giftLevels)
                {
                    // An existing entry is replaced rather than merged, and each level is saved as
                    // soon as it is set.
                    if (CoreData.AllLevel.ContainsKey(levelID))
                    {
                        CoreData.AllLevel[levelID] = new LevelData(levelID, true, true);
                    }
                    else
                    {
                        CoreData.AllLevel.Add(levelID, new LevelData(levelID, true, true));
                    }
                    CoreDataSaver.SaveLevelByID(levelID);
                }
            }

            // Any nonzero amount is passed on, negative amounts included.
            if (giftMoney.Money != 0)
                CurrencyManager.AddMoney(giftMoney, CurrencyManager.REASON_OF_CHANGE.game_gift);

            if (giftParts.Count != 0)
            {
                foreach (CoreDataShop.PartType partID in giftParts)
                {
                    RoverPart.GamePartData.AddNewPart(partID);
                }
            }

            // Set only after every grant has run. If a grant throws, the flag stays false and a
            // second call repeats the grants that already ran.
            wasGiven = true;
        }

        /// <summary>
        /// Collects ids in a fixed order: equipment values, then part numbers cast to int, then one
        /// currency sprite. A gift of one pack with value 7, part 3 and some tokens yields [7, 3,
        /// the TOKENS sprite id]; coins add nothing.
        /// </summary>
        public List<int> GetGiftSpritesIDs()
        {
            List<int> giftSpritesIDs = new List<int>();
            if (giftEquipment.Count != 0)
            {
                foreach (KeyValuePair<CoreDataShop.EquipmentPackType, int> entry in giftEquipment)
                {
                    giftSpritesIDs.Add(entry.Value);
                }
            }
            if (giftParts.Count != 0)
            {
                foreach (CoreDataShop.PartType partID in giftParts)
                {
                    giftSpritesIDs.Add((int) partID);
                }
            }

            if (giftMoney.Money != 0)
            {
                if (currencySprites.ContainsKey(giftMoney.CurrencyType) != false)
                    giftSpritesIDs.Add(currencySprites[giftMoney.CurrencyType]);
            }

            return giftSpritesIDs;
        }

    }
}
