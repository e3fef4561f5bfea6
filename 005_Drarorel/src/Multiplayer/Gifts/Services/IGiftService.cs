using Drarorel.Multiplayer.Gifts;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using System;
using Drarorel.Collections;
using Drarorel.Multiplayer.Gifts.Results;

namespace Drarorel.Multiplayer.Gifts.Services
{
    /// <summary>
    /// Gift service interface.
    /// </summary>
    public interface IGiftService : IService, IPoolable, IDisposable
    {
        /// <summary>
        /// <para>Create gift token.</para>
        /// </summary>
        /// <param name="giftID">Gift identifier.</param>
        /// <param name="props">Additional parameters.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>Token identifier.</returns>
        GiftTokenResult CreateToken(int giftID, CustomTable props, CompletionHandler<GiftTokenResult> completionHandler = null);

        /// <summary>
        /// <para>Create GiftDescriptor.</para>
        /// </summary>
        /// <param name="giftDescriptor">GiftDescriptor descriptor object.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>Gift descriptor.</returns>
        GiftDescriptor CreateGiftDescriptor(GiftDescriptor giftDescriptor, CompletionHandler<GiftDescriptor> completionHandler = null);

        /// <summary>
        /// <para>Returns a list of gifts.</para>
        /// </summary>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>List of gifts.</returns>
        Collection<GiftDescriptor> GetGifts(CompletionHandler<Collection<GiftDescriptor>> completionHandler = null);

        /// <summary>
        /// <para>Perform gift and get a negotiated result.</para>
        /// <para>Could be throw the error 'GameErrorType.GiftNotExists'.</para>
        /// </summary>
        /// <param name="tokenID">Token for negotiation.</param>
        /// <param name="completionHandler">Callback object.</param>
        void Perform(string tokenID, CompletionHandler<NullObject> completionHandler = null);

        /// <summary>
        /// <para>Remove gift.</para>
        /// </summary>
        /// <param name="giftDescriptorID">GiftDescriptor identifier.</param>
        /// <param name="completionHandler">Callback object.</param>
        void RemoveGift(int giftDescriptorID, CompletionHandler<NullObject> completionHandler = null);
    }

}
