/*
 * Represents one coupon code through its whole use. The server's JSON reply goes into AddData,
 * which sets the state, the reward payload and the message. Apply then grants the rewards once and
 * records the code. Used codes are kept as a sorted string array in PlayerPrefs under
 * "AllCoupons"; IsUsed reads that array and setAsUsed extends it, so a code is redeemed once per
 * saved store. Call AddData before Apply: without it the state stays Disable and Apply only
 * reports the coupon as expired. Apply invokes CallbackReaction with this coupon so a listener can
 * read Message afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RC.Currency;
using RC.RoverPart;
using RC.UI;
using UnityEngine;
using MiniJSON;

namespace RC.DataItem
{
    public class Coupon
    {
        /// <summary>
        /// The "coupon" value from the reply. provideContent casts it to Dictionary&lt;string,
        /// object&gt;, so it must be a JSON object. It stays null until AddData finds the key.
        /// </summary>
        private object couponData;
        /// <summary>
        /// Starts as an empty handler so Apply can invoke it without a null check.
        /// </summary>
        public System.Action<Coupon> CallbackReaction = (currenCoupon) => { };

        private string idCache = string.Empty;
        /// <summary>
        /// Defaults to Disable, so a coupon whose reply was never loaded, or had no usable status,
        /// is treated as expired.
        /// </summary>
        private CouponState state = CouponState.Disable;

        /// <summary>
        /// Shared output text: written by IsUsed, AddData and Apply, and read through Message by
        /// the callback.
        /// </summary>
        private string message = string.Empty;

        public enum CouponState
        {
            Enable,
            Disable,
            Error
        }

        public enum CouponReward
        {
            none,
            coins,
            part,
            spin,
            partPack,
            equipment
        }

        public Coupon(string id)
        {
            ID = id;
        }

        /// <summary>
        /// An empty ID counts as used, so Apply returns early for a coupon created without a code.
        /// Reading this property also sets message when the code is found.
        /// </summary>
        public bool IsUsed
        {
            get
            {
                if (ID.Equals(string.Empty))
                    return true;

                List<string> allUsedCoupons;

                allUsedCoupons = new List<string>(PlayerPrefsX.GetStringArray("AllCoupons"));
                // BinarySearch is only valid on a sorted list, so the stored array is sorted with
                // string.CompareTo before the search, the same order setAsUsed writes.
                allUsedCoupons.Sort((firstPair, nextPair) =>
                {
                    return firstPair.CompareTo(nextPair);
                });

                if (allUsedCoupons.BinarySearch(ID) >= 0)
                {
                    message = TextPresets.Get(TextPresets.Already_used_this_coupon);
                    return true;
                }

                return false;
            }
        }

        public string ID
        {
            get
            {
                return idCache;
            }
            set
            {
                idCache = value;
            }
        }

        public CouponState State
        {
            get
            {
                return state;
            }
        }

        public string Message
        {
            get
            {
                return message;
            }
        }

        public object CouponData
        {
            get
            {
                return couponData;
            }
        }

        public string CouponUrl
        {
            get
            {
                return "https://rc-sync.example/v2/coupon/" + ID;
            }
        }

        /// <summary>
        /// Reads the reply in three checks: status, then coupon, then message. For
        /// {"status":0,"coupon":{"coins":100},"message":"ok"} the state becomes Enable, couponData
        /// holds the coins object and message becomes "ok". A missing status returns before the
        /// payload is read, and a missing coupon returns before the message is read, leaving
        /// earlier values in place.
        /// </summary>
        public void AddData(string json)
        {
            var couponDict = convertJSonToDict(json);
            if (couponDict == null)
            {
                Debug.LogWarning("Coupon.AddData : Json " + json + " not converted!");
                return;
            }

            if (couponDict.ContainsKey("status"))
            {
                string status = Convert.ToString(couponDict["status"]);
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("Coupon.AddData : Callback json status: <" + status + ">");

                int cachedStatus;
                // Status is compared through its string form. 0 gives Enable, any other integer
                // gives Disable, and a non-integer leaves the previous state untouched.
                if (int.TryParse(status, out cachedStatus))
                {
                    if (cachedStatus == 0)
                        state = CouponState.Enable;
                    else
                        state = CouponState.Disable;
                }
                else
                {
                    Debug.LogWarning("Coupon.AddData : Status: " + status + " not converted");
                }

            }
            else
            {
                Debug.LogWarning("Coupon.AddData : Callback json not contains status key;");
                return;
            }

            if (couponDict.ContainsKey("coupon"))
            {
                couponData = couponDict["coupon"];
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("Coupon.AddData : Callback json coupon: <" + couponData + ">");
            }
            else
            {
                Debug.LogWarning("Coupon.AddData : Callback json not contains coupon key;");
                return;
            }

            if (couponDict.ContainsKey("message"))
            {
                message = Convert.ToString(couponDict["message"]);
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("Coupon.AddData : Callback json contains message key; Message: " + message);
            }
            else
            {
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("Coupon.AddData : Callback json not contains message key; Its correct;");
                return;
            }

        }

        /// <summary>
        /// Enable grants the payload, notifies, and only then records the code, so the callback
        /// runs before the code is marked used. Every other state sets the expired text and
        /// notifies without granting anything.
        /// </summary>
        public void Apply()
        {
            // An already used code returns without invoking CallbackReaction, so the listener is
            // not told.
            if (IsUsed)
            {
                message = TextPresets.Get(TextPresets.Already_used_this_coupon);
                return;
            }

            switch (State)
            {
                case CouponState.Enable:
                        provideContent();
                        CallbackReaction.Invoke(this);
                        setAsUsed();
                    break;
                case CouponState.Disable:
                        message = TextPresets.Get(TextPresets.Coupon_expired);
                        CallbackReaction.Invoke(this);
                    break;
                case CouponState.Error:
                        message = TextPresets.Get(TextPresets.Coupon_expired);
                        CallbackReaction.Invoke(this);
                    break;
                default:
                        message = TextPresets.Get(TextPresets.Coupon_expired);
                        CallbackReaction.Invoke(this);
                    break;
            }
        }

        /// <summary>
        /// Walks each key of the payload object and grants the matching reward. Keys that are not
        /// CouponReward names grant nothing, and neither does the none name. Values are read
        /// through ToString, so numbers may arrive in the JSON either as numbers or as strings.
        /// </summary>
        private void provideContent()
        {
            if (couponData == null)
            {
                Debug.LogWarning("Coupon.provideContent : Coupon data not loaded, but you try get it!");
                return;
            }

            Dictionary<string, object> jsonData = (Dictionary<string, object>) couponData;

            foreach (var data in jsonData)
            {
                // String lookup in Enum.IsDefined is case-sensitive, so a key such as "Coins" is
                // ignored.
                if (Enum.IsDefined(typeof(CouponReward), data.Key))
                {
                    switch ((CouponReward) Enum.Parse(typeof(CouponReward), data.Key))
                    {
                         case CouponReward.coins:
                            int countOfGivenMoney;
                            if (int.TryParse(data.Value.ToString(), out countOfGivenMoney))
                            {
                                CurrencyManager.AddMoney(countOfGivenMoney, CurrencyType.COINS, CurrencyManager.REASON_OF_CHANGE.coupon_gift);
                            }
                            break;
                        case CouponReward.part:
                            int partID;
                            CoreDataShop.PartType partType = CoreDataShop.PartType.None;
                            // The value must be the number of a defined PartType. An unparsable or
                            // undefined number leaves None, and no part is added.
                            if (int.TryParse(data.Value.ToString(), out partID))
                            {
                                if (Enum.IsDefined(typeof(CoreDataShop.PartType), partID))
                                {
                                    partType = (CoreDataShop.PartType) partID;
                                }
                            }
                            if (partType != CoreDataShop.PartType.None)
                                GamePartData.AddNewPart(partType);
                            break;
                        case CouponReward.spin:
                            int countOfGivenFrees;
                            // The count is read before parsing; if parsing fails, the out value is
                            // 0 and the count is written back unchanged. With 3 free spins during
                            // an active Roulette DoubleCount event, 6 are added.
                            int currentSpinCount = CoreData.SpinsAvailable;

                            if (int.TryParse(data.Value.ToString(), out countOfGivenFrees))
                            {
                                if (SplashDevMenu.isLogDebugInfo)
                                    Debug.Log ("Coupon.provideContent : Count of coupon spins: " + countOfGivenFrees);
                                if (GameEventsData.SomeGameEventIsActive)
                                {
                                    var cachedEvent = GameEventsData.ActiveGameEvent;
                                    if (cachedEvent.CurrentEventTarget == GameEvent.EventTarget.Roulette &&
                                        cachedEvent.CurrentEventType == GameEvent.EventType.DoubleCount)
                                    {
                                        countOfGivenFrees *= 2;
                                    }
                                }
                            }
                            CoreData.SpinsAvailable = currentSpinCount + countOfGivenFrees;

                            break;
                        case CouponReward.partPack:
                            // Only the names StarterPack and CarbonPack grant anything; other pack
                            // names fall through silently.
                            switch(data.Value.ToString())
                            {
                                case "StarterPack":
                                    GamePartData.ProvideStarterPack(CoreDataShop.PurchaseType.STARTER_PACK, false);
                                break;
                                case "CarbonPack":
                                    GamePartData.ProvidePartsPack(CoreDataShop.PartsForCarbonPack, CoreDataShop.EquipmentsForCarbonPack, false);
                                break;
                            }
                            break;
                        case CouponReward.equipment:
                            int categoryID;
                            // The value is a numeric category passed straight to
                            // PurchaseEquipment.
                            if (int.TryParse(data.Value.ToString(), out categoryID))
                            {
                                CoreDataShop.PurchaseEquipment(categoryID); 
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

        }

        /// <summary>
        /// The search runs without sorting first. This works because the array is only written
        /// here, and always in sorted order. A code already present is not added twice.
        /// </summary>
        private void setAsUsed()
        {
            List<string> allUsedCoupons;

            allUsedCoupons = new List<string>(PlayerPrefsX.GetStringArray("AllCoupons"));

            if (allUsedCoupons.BinarySearch(ID) < 0)
            {
                allUsedCoupons.Add(ID);
                allUsedCoupons.Sort((firstPair, nextPair) =>
                {
                    return firstPair.CompareTo(nextPair);
                });

                PlayerPrefsX.SetStringArray("AllCoupons", allUsedCoupons.ToArray());
            }
        }

        /// <summary>
        /// A string of length 0 or 1 yields an empty dictionary, which AddData then rejects for
        /// lacking a status. A top-level JSON value other than an object fails the cast.
        /// </summary>
        private Dictionary<string, object> convertJSonToDict(string json)
        {
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log ("Coupon.convertJSonToDict : convertJSonToDict json: " + json);
            if (json.Length <= 1)
                return new Dictionary<string, object> ();

            var dict = Json.Deserialize(json);
            return (Dictionary<string,object>) dict;
        }
    }
}
