/*
 * Gives one store provider a set of events, one per store outcome. Each Dispatch method raises its
 * event with ProviderType as the first argument, so a single listener attached to several
 * providers can tell which one answered. A Dispatch call with no subscribers does nothing, because
 * each event is checked for null first.
 */
using System;
using System.Collections.Generic;


// ReSharper disable once CheckNamespace
namespace Drarorel.ClientSDK.Store.Providers
{
    public class StoreEvents
    {
        public StoreEvents(Type providerType)
        {
            // Set once here; the private setter keeps it fixed for the object's lifetime.
            ProviderType = providerType;
        }

        /// <summary>
        /// Sent as the first argument of every event.
        /// </summary>
        public Type ProviderType { get; private set; }

        public event Action<Type> OnInitCompleted;
        public event Action<Type> BillingSupported;
        public event Action<Type, string> BillingNotSupported;
        public event Action<Type, List<StoreProduct>, List<StoreTransaction>> ProductListReceived;
        public event Action<Type, string> ProductListReceivedFailed;
        public event Action<Type, StoreTransaction, string> PurchaseSucceeded;
        public event Action<Type, string> PurchaseFailed;
        public event Action<Type, string> PurchaseCancelled;
        public event Action<Type, string> ConsumePurchaseFailed;
        public event Action<Type, string> ConsumePurchaseSucceeded;

        public void DispatchBillingNotSupported(string s)
        {
            // Every Dispatch method follows this pattern: the event is null when it has no
            // subscribers, and the check skips the call that would otherwise throw.
            if (BillingNotSupported != null)
            {
                BillingNotSupported(ProviderType, s);
            }
        }

        public void DispatchBillingSupported()
        {
            if (BillingSupported != null)
            {
                BillingSupported(ProviderType);
            }
        }

        public void DispatchOnInitCompleted()
        {
            if (OnInitCompleted != null)
            {
                OnInitCompleted(ProviderType);
            }
        }

        public void DispatchProductListReceived(List<StoreProduct> products, List<StoreTransaction> transactions)
        {
            if (ProductListReceived != null)
            {
                ProductListReceived(ProviderType, products, transactions);
            }
        }

        public void DispatchProductListReceivedFailed(string error)
        {
            if (ProductListReceivedFailed != null)
            {
                ProductListReceivedFailed(ProviderType, error);
            }
        }

        /// <summary>
        /// Unlike the other events, this one passes both a transaction and a string.
        /// </summary>
        public void DispatchPurchaseSucceeded(StoreTransaction transaction, string s)
        {
            if (PurchaseSucceeded != null)
            {
                PurchaseSucceeded(ProviderType, transaction, s);
            }
        }

        public void DispatchPurchaseFailed(string s)
        {
            if (PurchaseFailed != null)
            {
                PurchaseFailed(ProviderType, s);
            }
        }

        public void DispatchPurchaseCancelled(string s)
        {
            if (PurchaseCancelled != null)
            {
                PurchaseCancelled(ProviderType, s);
            }
        }

        public void DispatchConsumePurchaseSucceeded(string s)
        {
            if (ConsumePurchaseSucceeded != null)
            {
                ConsumePurchaseSucceeded(ProviderType, s);
            }
        }

        public void DispatchConsumePurchaseFailed(string s)
        {
            if (ConsumePurchaseFailed != null)
            {
                ConsumePurchaseFailed(ProviderType, s);
            }
        }

    }
}
