/*
 * Lets a provider receive payment events with their event time.
 */
namespace Drarorel.Multiplayer.Providers {
	using System;
	using Drarorel.Multiplayer.Payments.Events;

	public interface IPaymentEventRoutedProvider {
		void OnPayment(DateTime dt, PaymentEventData eventData);
	}
}
