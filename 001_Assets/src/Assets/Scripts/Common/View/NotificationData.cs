/*
 * Payload for one notification; Type picks its queue and its display slot.
 */
using System;
using Assets.Scripts.Common.View.Mediators;

namespace Assets.Scripts.Common.View
{
	public class NotificationData
	{
		public int Type;
	}
}
