/*
 * Provides a store provider that completes initialization at once and answers product-data and
 * purchase requests with NotSupported. Its working operations, OpenAppStore and OpenRateApp, check
 * that settings.StoreId is non-empty and then pass that id to the device provider taken from
 * ProviderContainer. The device provider's result is translated into a store result for the
 * caller. StoreId is refreshed by OnUpdateSettings, and while it is null or empty both calls fail
 * early with InitializationError.
 */
using System;

using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer;
using Drarorel.Providers;
using Drarorel.Runtime;
using Drarorel.Utilities;
using Drarorel.Multiplayer.Payments;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Providers.Store;

using Drarorel.SDK.Providers;
using Drarorel.SDK.Providers.Store;

namespace Drarorel.ClientSDK.Store.Prime31
{
    /// <summary>
    /// Lists the base type in the first array and the two interfaces in the second under which this
    /// provider is registered.
    /// </summary>
    [ProviderRegistration(
		 new[] { typeof(StoreProviderBase), },
		 new[] { typeof(IStoreProvider), typeof(IPrime31StoreProvider), }
	)]
    public sealed class Prime31AppleProvider : StoreProviderBase, IPrime31StoreProvider
    {
        private string billingNotSupportedMessage = string.Empty;

        public Prime31AppleProvider() : base()
        {
            Logger.WriteDebug(GetTag("Prime31AppleProvider"), "AppleProvider constructor");
        }

        // Always true, so the base class is told that this provider needs the main thread.
        protected override Boolean MainThreadRequired
        {
            get
            {
                return true;
            }
        }

        protected override void OnInit()
        {
            Logger.WriteDebug(GetTag("OnInit"), "Init Apple store provider settings=" + settings);
            // The base initialization runs first, then InitFinished(true) reports success
            // immediately, since no asynchronous setup is done here.
            base.OnInit();
            InitFinished(true);
        }

        protected override void OnDeInit()
        {
            base.OnDeInit();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnUpdateSettings(StoreProviderSettings newSettings)
        {
            base.OnUpdateSettings(newSettings);
            // After the base update, StoreId is copied explicitly onto the current settings, which
            // is where OpenAppStore and OpenRateApp read it.
            settings.StoreId = newSettings.StoreId;
        }

        private RuntimeCompletionHandler<Drarorel.Multiplayer.Providers.Store.StoreTransaction, StoreProviderErrorTypes> purchaseProductCompletionHandler;
        private RuntimeCompletionHandler<ProductData, StoreProviderErrorTypes> requestProductCompletionHandler;

        protected override void RequestProductData(Collection<string> externalProductIDs, Collection<PayableProduct> payableProducts, RuntimeCompletionHandler<ProductData, StoreProviderErrorTypes> onCompleted)
        {
            // Completes synchronously with NotSupported without reading externalProductIDs or
            // payableProducts, so callers get an error completion rather than product data.
            onCompleted.Dispatch(new RuntimeCompletion<ProductData, StoreProviderErrorTypes>(StoreProviderErrorTypes.NotSupported, "Method not supported"));
        }

        protected override void ShowPurchaseProductDialog(string productID, RuntimeCompletionHandler<Drarorel.Multiplayer.Providers.Store.StoreTransaction, StoreProviderErrorTypes> onCompleted)
        {
            // Like product data, a purchase request is answered at once with a NotSupported
            // completion and no transaction.
            onCompleted.Dispatch(new RuntimeCompletion<Drarorel.Multiplayer.Providers.Store.StoreTransaction, StoreProviderErrorTypes>(StoreProviderErrorTypes.NotSupported, "Method not supported"));
        }

        protected override void ForceFinishTransaction(string transactionIdentifier)
        {
        }

        protected override void ConsumeProduct(Drarorel.Multiplayer.Providers.Store.StoreTransaction transaction, RuntimeCompletionHandler<string, StoreProviderErrorTypes> onCompleted)
        {
        }

        public override void OpenAppStore(RuntimeCompletionHandler<Runtime.VoidResult, StoreProviderErrorTypes> onCompleted = null)
        {
            // Guard: without a StoreId the device provider has nothing to open, so the caller gets
            // InitializationError and the device provider is never called.
            if (StringUtil.IsNullOrEmpty(settings.StoreId))
            {
                // onCompleted is optional with a default of null, so every path checks it before
                // calling it.
                if (onCompleted != null)
                {
                    onCompleted.Invoke(new RuntimeCompletion<Runtime.VoidResult, StoreProviderErrorTypes>(StoreProviderErrorTypes.InitializationError, "Please use your Apple ID from iTunes (an automatically generated ID assigned to your app.)"));
                }
                return;
            }

            // The device provider does the actual opening using the StoreId. Its completion is
            // mapped so that any runtime error becomes InitializationError carrying
            // args.ToString(), and success becomes VoidResult.Instance.
            ProviderContainer.Get<Drarorel.SDK.Providers.Device.DeviceProviderBase>().OpenAppStore(delegate (Runtime.RuntimeCompletion<Runtime.VoidResult, Drarorel.SDK.Providers.Models.DeviceProviderErrorTypes> args)
            {
                if (onCompleted != null)
                {
                    if (args.HasRuntimeError)
                    {
                        onCompleted(new RuntimeCompletion<Runtime.VoidResult, StoreProviderErrorTypes>(StoreProviderErrorTypes.InitializationError, args.ToString()));
                    }
                    else
                    {
                        onCompleted(new RuntimeCompletion<Runtime.VoidResult, StoreProviderErrorTypes>(Runtime.VoidResult.Instance));
                    }
                }
            }, settings.StoreId);
        }

        public override void OpenRateApp(RuntimeCompletionHandler<Runtime.VoidResult, StoreProviderErrorTypes> onCompleted = null)
        {
            // Same StoreId guard as OpenAppStore, with the same error message.
            if (StringUtil.IsNullOrEmpty(settings.StoreId))
            {
                if (onCompleted != null)
                {
                    onCompleted.Invoke(new RuntimeCompletion<Runtime.VoidResult, StoreProviderErrorTypes>(StoreProviderErrorTypes.InitializationError, "Please use your Apple ID from iTunes (an automatically generated ID assigned to your app.)"));
                }
                return;
            }

            // Mirrors OpenAppStore but calls the device provider's OpenRateApp, using the same
            // error mapping and the same null check on onCompleted.
            ProviderContainer.Get<Drarorel.SDK.Providers.Device.DeviceProviderBase>().OpenRateApp(delegate (Runtime.RuntimeCompletion<Runtime.VoidResult, Drarorel.SDK.Providers.Models.DeviceProviderErrorTypes> args)
            {
                if (onCompleted != null)
                {
                    if (args.HasRuntimeError)
                    {
                        onCompleted(new RuntimeCompletion<Runtime.VoidResult, StoreProviderErrorTypes>(StoreProviderErrorTypes.InitializationError, args.ToString()));
                    }
                    else
                    {
                        onCompleted(new RuntimeCompletion<Runtime.VoidResult, StoreProviderErrorTypes>(Runtime.VoidResult.Instance));
                    }
                }
            }, settings.StoreId
            );
        }
    }
}
