/*
 * Declares the client game contract: list payable products by group, pay for one through a
 * channel, read game products and read the global GameSetting. The two payment calls report
 * through completion handlers instead of return values.
 */
using Drarorel.Context;
using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Data.Bonus;
using Drarorel.Data.Payment;
using Drarorel.Runtime.Services;
using Drarorel.Multiplayer.Payments;
using Drarorel.Multiplayer.Payments.Results;
using Drarorel.Multiplayer.Games;

namespace Drarorel.Data
{
    public interface IClientGame
    {
        /// <summary>
        /// Only productGroups and handler are required; every filter argument after them defaults
        /// to null.
        /// </summary>
        void GetPaymentProducts(string[] productGroups, CompletionHandler<Collection<PayableProduct>> handler, string domain = null, string countryAlpha3 = null, string currency = null, string deal = null, string productID = null);

        void PerformPayment(string product, string paymentChannel, PerformPaymentProperties props, CompletionHandler<PaymentPerformResult> handler);

        Collection<TGameProduct> GetProducts<TGameProduct>() where TGameProduct : GameProduct, new();

        /// <summary>
        /// Global setting for game.
        /// </summary>
        GameSetting Setting { get; }
    }

}
