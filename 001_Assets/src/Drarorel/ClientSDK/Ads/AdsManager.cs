using System;
using System.Collections.Generic;
using Drarorel.ClientSDK.Ads.Providers;
using Drarorel.ClientSDK.Core;
using Drarorel.Context;
using Drarorel.Data.Persisted;
using UnityEngine;

namespace Drarorel.ClientSDK.Ads
{
    public class AdsManager : Singleton<AdsManager>
    {
        private static string TAG = "AdManager";

        /// <summary>
        /// Определяет текущий режим провайдера.
        /// </summary>
        private IAdsGuard adsGuard;

        private Dictionary<Type, IProvider> Providers = new Dictionary<Type, IProvider>();

        private List<IProvider> SortedProviders = new List<IProvider>(5);

        /// <summary>
        /// Разрешает/запрещает показ реклами.
        /// </summary>

        private bool enableAds = true;

        /// <summary>
        /// События.
        /// </summary>
        AdsEvents adsEvents = new AdsEvents();

        /// <summary>
        /// Определяет текущий режим провайдера.
        /// </summary>
        public IAdsGuard AdsGuard
        {
            set
            {
                // Setting a guard loads the persisted last interstitial time into it. Setting null
                // leaves nothing loaded.
                adsGuard = value;
                if (adsGuard != null)
                    adsGuard.LastInterstitialDateTime = LoadLastTimeInterstitialShowed();
            }
            get { return adsGuard; }
        }

        /// <summary>
        /// Разрешает/запрещает показ реклами.
        /// </summary>
        public bool EnableAds
        {
            get { return enableAds; }
            set { enableAds = value; }
        }


        /// <summary>
        /// События.
        /// </summary>
        public AdsEvents AdsEvents
        {
            get { return adsEvents; }
            set { adsEvents = value; }
        }


        /// <summary>
        /// Метод необходимо вызывать для проинициализации провайдера.
        /// </summary>
        /// <param name="instance">Провайдер.</param>
        public void AddProvider(IProvider instance)
        {
            // Dictionary.Add throws ArgumentException if a provider of the same runtime type is
            // already registered. That happens before the sorted list is touched.
            Providers.Add(instance.GetType(), instance);
            SortedProviders.Add(instance);

            // Each new provider gets a priority equal to the registered count, so providers start
            // out ordered by registration: the first added is 1, the second 2. Lower values sort
            // first.
            ChangePriority(instance.GetType(), Providers.Count);

            // A provider that is already initialised is not initialised again. No OnInitCompleted
            // event or timing log is produced for it.
            if (!IsInitialized(instance.GetType()))
            {
                var watch = Diagnostics.Stopwatch.Start();

                Diagnostics.Logger.WriteDebug(TAG, "Adding provider " + instance.GetType());
                // Init may complete later. The callback captures the stopwatch, so the logged
                // duration covers the time from registration until the provider reports it is
                // initialised.
                instance.Init(() =>
                {
                    Diagnostics.Logger.WriteDebug(TAG, "OnInitCompleted");
                    AdsEvents.DispatchOnInitCompleted(instance);

                    var miliseconds = Convert.ToInt64(watch.ToDuration().TotalMilliseconds);
                    AnalyticHelpers.LogInitialization("ads-inited", miliseconds, instance.GetType().Name, instance.IsInitialized());
                });
            }
        }

        /// <summary>
        /// Метод для вызова показа рекламы.
        /// </summary>
        /// <param name="providerType">Тип провайдера.</param>
        /// <param name="placementId">Идентификатор рекламной зоны.</param>
        /// <param name="finished">Метод, который вызывается при успешном завервшении показа рекламы.</param>
        /// <param name="failed">Метод, который вызывается при ошибке показ рекламы.</param>
        /// <param name="skipped">Метод, который вызывается при пропуске рекламы.</param>
        /// <param name="pause">Останавливать всё, когда идёт показ рекламы.</param>
        public void Show(Type providerType, string placementId, Action finished = null, Action failed = null, Action skipped = null, bool pause = true)
        {
            var provider = GetProvider(providerType);

            if (provider == null)
            {
                Diagnostics.Logger.WriteDebug(TAG, "Provider is null");
                if (failed != null)
                    failed();
                return;
            }

            // Like the disabled and blocked exits, this one calls failed and raises
            // ShowAdFailed, so the caller always gets a callback.
            if (!IsInitialized(providerType))
            {
                Diagnostics.Logger.WriteDebug(TAG, string.Empty + providerType + " is not initialized, call AdManager.AddProvider before");

                if (failed != null)
                    failed();

                AdsEvents.DispatchShowAdFailed(provider);

                return;
            }

            if (!EnableAds) // ad are disabled
            {
                Diagnostics.Logger.WriteDebug(TAG, "Ad is disabled");

                if (failed != null)
                    failed();

                AdsEvents.DispatchShowAdFailed(provider);

                return;
            }

            // The guard is checked only after the enabled flag. A blocked ad reports failure
            // through both the callback and the event, the same way disabled ads do.
            if (AdsGuard != null && AdsGuard.IsProtected(provider)) // ad is blocked
            {
                Diagnostics.Logger.WriteDebug(TAG, "Ad is blocked");

                if (failed != null)
                    failed();

                AdsEvents.DispatchShowAdFailed(provider);

                return;
            }

            var user = ApplicationManager.Get<ApplicationBase>().ClientGameUser;

            var userId = string.Empty;

            if (user != null)
                userId = user.UserID.ToString();
            
            provider.Show(placementId, () =>
            {
                // The last-shown time is recorded for both finished and skipped results, not for
                // failures. It is saved only when a guard is set.
                SaveLastTimeInterstitialShowed();

                if (finished != null)
                    finished();

                AdsEvents.DispatchShowAdFinished(provider);
            }, () =>
            {
                if (failed != null)
                    failed();

                AdsEvents.DispatchShowAdFailed(provider);
            }, () =>
            {
                SaveLastTimeInterstitialShowed();

                if (skipped != null)
                    skipped();

                AdsEvents.DispatchShowAdSkipped(provider);
            }, pause, userId);

        }

		public void Show(string placementId, Action finished = null, Action failed = null, Action skipped = null, bool pause = true)
		{
            // The first ready provider in priority order wins. If none is ready, the failure is
            // sent through the helper, and ShowAdFailed is not raised.
            foreach (var provider in SortedProviders)     
            {
                if(IsReady(provider.GetType(), placementId))
                {
                    Show(provider.GetType(), placementId, finished, failed, skipped, pause);
                    return;
                }
            }

            Core.Helpers.Dispatch(failed);
		}

        /// <summary>
        /// Изменяет приоритет провайдера.
        /// </summary>
        /// <param name="providerType">Тип провайдера.</param>
        /// <param name="newPriority">Новое значение приоритета.</param>
        public void ChangePriority(Type providerType, int newPriority)
        {
            var provider = GetProvider(providerType);

            // This throws if the type was never registered, because GetProvider returns null for
            // it.
            provider.Priority = newPriority;

            // List.Sort is not stable, so providers with equal priority may change their relative
            // order.
            SortedProviders.Sort(new PriorityComparer());
        }

        /// <summary>
        /// Возвращает значение, указывающее, инициализирован ли SDK.
        /// </summary>
        /// <returns>Возвращает true, если SDK инициализирован; в противном случае возвращает false.</returns>
        public bool IsInitialized()
        {
            foreach (var provider in SortedProviders)
            {
                if (IsInitialized(provider.GetType()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Возвращает значение, указывающее, инициализирован ли SDK.
        /// </summary>
        /// <param name="providerType">Тип провайдера.</param>
        /// <returns>Возвращает true, если SDK инициализирован; в противном случае возвращает false.</returns>
        public bool IsInitialized(Type providerType)
        {
            var provider = GetProvider(providerType);

            if (provider == null)
                return false;

            return provider.IsInitialized();
        }

        /// <summary>
        /// Показывает, готово ли размещение для показа.
        /// </summary>
        /// <param name="placementId">Идентификатор размещения.</param>
        /// <returns>Возвращает true, если размещение готово к показу; в противном случае возвращает false.</returns>
        public bool IsReady(string placementId)
        {
            foreach (var provider in SortedProviders)
            {
                if (IsReady(provider.GetType(), placementId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Показывает, готово ли размещение для показа.
        /// </summary>
        /// <param name="providerType">Тип провайдера.</param>
        /// <param name="placementId">Идентификатор размещения.</param>
        /// <returns>Возвращает true, если размещение готово к показу; в противном случае возвращает false.</returns>
        public bool IsReady(Type providerType, string placementId)
        {
            var provider = GetProvider(providerType);

            if (provider == null)
                return false;

            // A null placement is treated as not ready, so provider lookups never receive a null
            // key.
            if (placementId == null)
                return false;

            return provider.IsReady(placementId);
        }

        private bool PlacementIdExists(string placementId)
        {
            foreach (var provider in SortedProviders)
            {
                if (provider.PlacementIdExists(placementId))
                {
                    return true;
                }
            }

            return false;
        }

        private IProvider GetProvider(Type type)
        {
            IProvider value = null;
            Providers.TryGetValue(type, out value);
            return value;
        }

        /// <summary>
        /// Загружаем время, когда последний раз показывали интерстишиал.
        /// </summary>
        /// <returns></returns>
        public DateTime LoadLastTimeInterstitialShowed()
        {
            DateTime dateTime;
            // A missing or unparsable stored value becomes DateTime.MinValue, meaning an
            // interstitial has never been shown.
            if (!DateTime.TryParse(ContextContainer.SettingsManager.GetString(ProviderTypes.SystemOnly, "Ads", "LastTime", string.Empty), out dateTime))
                dateTime = DateTime.MinValue;

            return dateTime;
        }

        /// <summary>
        /// Сохраняем время, когда последний раз показывали интерстишиал.
        /// </summary>
        private void SaveLastTimeInterstitialShowed()
        {
            if (AdsGuard == null)
                return;

            AdsGuard.LastInterstitialDateTime = DateTime.UtcNow;
            // The time is stored as UTC with an offset suffix, for example
            // 2000-01-02T03:04:05+00:00. Because of the offset, TryParse in the load method
            // converts it to local time.
            ContextContainer.SettingsManager.Add(ProviderTypes.SystemOnly, "Ads", "LastTime", AdsGuard.LastInterstitialDateTime.ToString("yyyy-MM-ddTHH:mm:sszzz"));
        }

        /// <summary>
        /// Orders providers by ascending priority.
        /// </summary>
        private sealed class PriorityComparer : IComparer<IProvider>
        {
            public int Compare(IProvider x, IProvider y)
            {
                return x.Priority.CompareTo(y.Priority);
            }
        }
    }
}
