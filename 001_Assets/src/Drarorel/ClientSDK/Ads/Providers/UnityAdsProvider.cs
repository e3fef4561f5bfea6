using System;
using System.Collections;
using System.Collections.Generic;
using Drarorel.ClientSDK.Core;
using Drarorel.Diagnostics;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Advertisements.Optional;

namespace Drarorel.ClientSDK.Ads.Providers
{
    /// <summary>
    /// Провайдер Unity Ads.
    /// </summary>
    public class UnityAdsProvider : IProvider
    {
        private static readonly string TAG = "UnityAdsProvider";

        /// <summary>
        /// Значение приоритета провайдера.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Зоны в SDK провайдера.
        /// </summary>
        public Dictionary<String, String> ZoneIds { get; set; }

        private readonly String appId;
        private readonly Boolean testMode;
        private readonly Boolean allowPrecache;

        /// <summary>
        /// Конструктор класса UnityAdsProvider.
        /// </summary>
        /// <param name="appId">Идентификатор SDK.</param>
        /// <param name="zoneIds">Зоны в SDK провайдера.</param>
        /// <param name="testMode">Тестовый режим.</param>
        /// <param name="allowPrecache">Можно ли загружать рекламу до фактического показа.</param>
        public UnityAdsProvider(String appId, Dictionary<String, String> zoneIds, Boolean testMode, Boolean allowPrecache)
        {
            this.appId = appId;
            this.ZoneIds = zoneIds;
            this.allowPrecache = allowPrecache;

            // Test mode is still stored in a non-development build, but logging stays off there
            // because of the check in Init.
            if (testMode && !Debug.isDebugBuild)
            {
                Logger.WriteDebug(TAG, "Development Build must be enabled in Build Settings to enable test mode for Unity Ads.");
            }

            this.testMode = testMode;
        }

        /// <summary>
        /// Метод необходимо вызывать для проинициализации провайдера.
        /// </summary>
        /// <param name="onInitCompleted">Метод, который вызывается после полной инициализации провайдера.</param>
        public void Init(Action onInitCompleted = null)
        {
            if (Advertisement.isSupported)
            {
                // A second Init returns early without calling onInitCompleted. Callers waiting for
                // it will not be notified.
                if (IsInitialized())
                {
                    Logger.WriteWarning(TAG, " Unity Ads is already initialized.");
                    return;
                }

                // This must be set before Initialize so that it applies to the start-up that
                // follows.
                Advertisement.allowPrecache = allowPrecache;

                var loggingEnabled = Debug.isDebugBuild && testMode;
                Advertisement.Initialize(appId, loggingEnabled);

                if (onInitCompleted != null)
                {
                    // Initialisation finishes asynchronously, so completion is detected by polling
                    // on a coroutine rather than right after Initialize returns.
                    CoroutineManager.Instance.StartCoroutine(LogWhenUnityAdsIsInitialized(onInitCompleted));
                }
            }
            else
            {
                Logger.WriteWarning(TAG, " Unity Ads is not supported on the current runtime platform.");
            }
        }

        /// <summary>
        /// Метод для вызова показа рекламы.
        /// </summary>
        /// <param name="placementId">Идентификатор размещения.</param>
        /// <param name="finished">Метод, который вызывается при успешном завервшении показа рекламы.</param>
        /// <param name="failed">Метод, который вызывается при ошибке показ рекламы.</param>
        /// <param name="skipped">Метод, который вызывается при пропуске рекламы.</param>
        /// <param name="pause">Останавливать всё, когда идёт показ рекламы.</param>
        /// <param name="userId">ID пользователя, уникальный.</param>
        public void Show(string placementId, Action finished, Action failed, Action skipped, bool pause, String userId)
        {
            String zoneId = null;
            // An unknown placement leaves zoneId null. Show then receives null instead of a mapped
            // zone.
            ZoneIds.TryGetValue(placementId, out zoneId);

            var options = new ShowOptionsExtended()
            {
                gamerSid = userId,
                pause = pause,
                resultCallback = result =>
                {
                    Logger.WriteDebug(TAG, result.ToString());

                    // Any result other than Finished or Skipped is reported as a failure. All
                    // three callbacks are invoked without a null check, so the caller must pass
                    // non-null actions.
                    if (result == ShowResult.Finished)
                    {
                        finished();
                    }
                    else if (result == ShowResult.Skipped)
                    {
                        skipped();
                    }
                    else
                    {
                        failed();
                    }
                }
            };

            Advertisement.Show(zoneId, options);
        }

        /// <summary>
        /// Проверяет, готова ли зона.
        /// </summary>
        /// <param name="placementId">Идентификатор размещения.</param>
        /// <returns>Готова ли зона.</returns>
        public bool IsReady(String placementId)
        {
            String zoneId = null;
            // TryGetValue throws ArgumentNullException for a null key. The manager filters out
            // null placements before calling this.
            if (ZoneIds.TryGetValue(placementId, out zoneId))
            {
                return Advertisement.isReady(zoneId);
            }
            return false;
        }

        /// <summary>
        /// Поддерживается ли процесс на данной платформе.
        /// </summary>
        /// <returns>Поддерживается ли процесс на данной платформе.</returns>
        public bool IsSupported()
        {
            return Advertisement.isSupported;
        }

        /// <summary>
        /// Полностью ли проинициализировался провайдер.
        /// </summary>
        /// <returns>Полностью ли проинициализировался провайдер.</returns>
        public bool IsInitialized()
        {
            return Advertisement.isInitialized;
        }

        /// <summary>
        /// Идёт ли в данный момент показ рекламы.
        /// </summary>
        /// <returns>Идёт ли в данный момент показ рекламы.</returns>
        public bool IsShowing()
        {
            return Advertisement.isShowing;
        }

        public bool PlacementIdExists(string placementId)
        {
            return ZoneIds.ContainsKey(placementId);
        }

        private IEnumerator LogWhenUnityAdsIsInitialized(Action onInitCompleted)
        {
            float initStartTime = Time.time;

            // Polls once per frame. If initialisation never completes, the coroutine never ends
            // and the callback never fires.
            while (!Advertisement.isInitialized)
            {
                yield return null;
            }

            // Time.time is game time and can be affected by time scale, so the logged seconds are
            // approximate.
            Logger.WriteDebug(TAG, String.Format("Unity Ads was initialized in {0:F1} seconds.", Time.time - initStartTime));

            onInitCompleted();
        }
    }
}
