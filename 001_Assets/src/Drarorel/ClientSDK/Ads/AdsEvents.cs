using System;
using Drarorel.ClientSDK.Ads.Providers;

namespace Drarorel.ClientSDK.Ads
{
    /// <summary>
    /// Carries provider lifecycle and ad result notifications. The manager raises these in addition
    /// to the per-call callbacks.
    /// </summary>
    public class AdsEvents
    {
        /// <summary>
        /// Вызывается при завершении инциализации провайдера.
        /// </summary>
        public event Action<IProvider> OnInitCompleted;

        /// <summary>
        /// Вызывается при успешном завершении показа рекламы.
        /// </summary>
        public event Action<IProvider> ShowAdFinished;

        /// <summary>
        /// Вызывается при пропуске рекламы.
        /// </summary>
        public event Action<IProvider> ShowAdSkipped;

        /// <summary>
        /// Вызывается при сбое показа рекламы.
        /// </summary>
        public event Action<IProvider> ShowAdFailed;

        public void DispatchOnInitCompleted(IProvider provider)
        {
            // Each event is checked for subscribers before it is invoked, so dispatching with no
            // listeners does nothing.
            if (OnInitCompleted != null)
                OnInitCompleted(provider);
        }

        public void DispatchShowAdFinished(IProvider provider)
        {
            if (ShowAdFinished != null)
                ShowAdFinished(provider);
        }

        public void DispatchShowAdSkipped(IProvider provider)
        {
            if (ShowAdSkipped != null)
                ShowAdSkipped(provider);
        }

        public void DispatchShowAdFailed(IProvider provider)
        {
            if (ShowAdFailed != null)
                ShowAdFailed(provider);
        }
    }
}
