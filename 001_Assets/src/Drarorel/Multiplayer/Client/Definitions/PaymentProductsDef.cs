/*
 * Answers bonus questions about payment products by reading start and end times from each
 * product's profile. It walks the products through GetAllItems, in ascending purchase amount
 * order. Times are read with 0 as the fallback and divided by 1000 before use.
 */
using Drarorel;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Client;
using Drarorel.Collections;

using Drarorel.Multiplayer.Client.Definitions;

using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Providers;
using Drarorel.Multiplayer.Providers.Store;
using Assets.Scripts.Pool.Utils.Time;
using Drarorel.Multiplayer.Products;

namespace Drarorel.Multiplayer.Client.Definitions 
{
        public class PaymentProductsDef : ProductDefBase
        {
            /// <summary>
            /// Profile keys for the bonus window and value.
            /// </summary>
            public const string BONUS_START_TIME = "bonusStartTime";
            public const string BONUS_END_TIME = "bonusEndTime";
            public const string BONUS_VALUE = "bonusValue";

            public PaymentProductsDef()
            {
                
            }

            public bool GetBonusAvailable(int minShowTime = 1)
            {
                Collection<StoreProduct> list = GetAllItems();
                
                for (int i=0; i<list.Count; i++)
                {
                    StoreProduct sp = list[i];
                    
                    // Integer division by 1000 truncates, so a stored 90999 becomes 90.
                    long startTime = sp.PayableProduct.Profile.GetInt64(BONUS_START_TIME, 0) / 1000;
                    long endTime = sp.PayableProduct.Profile.GetInt64(BONUS_END_TIME, 0) / 1000;

                    ExpirationValue bonusValue = new ExpirationValue(startTime, endTime);
                    
                    // Returns on the first product that passes both checks. minShowTime must be
                    // strictly exceeded, so with the default of 1 a remaining time of exactly 1
                    // fails.
                    if (bonusValue.IsAvailable() && bonusValue.GetRemainingInfo().Time > minShowTime)
                    {
                        return true;
                    }
                }
                
                return false;
            }
                
            public long GetBonusEndTime()
            {
                Collection<StoreProduct> list = GetAllItems();
                
                // Server time in seconds, compared against end times scaled the same way as in
                // GetBonusAvailable.
                long serverTime = Facebook.Unity.Utilities.TotalSeconds(TimeUtil.CurrentServerTime);

                for (int i=0; i<list.Count; i++)
                {
                    StoreProduct sp = list[i];
                    
                    long endTime = sp.PayableProduct.Profile.GetInt64(BONUS_END_TIME, 0) / 1000;
                    // Returns the first future end time in ascending amount order, not the
                    // earliest or the latest one. Returns 0 when no end time is in the future or
                    // the list is empty.
                    if (endTime > serverTime)
                    {
                        return endTime;
                    }
                }
                
                return 0;
            }
        }
}
