/*
 * Shows one notification per type at a time and queues the rest. Init groups types so that all
 * types in one inner list share a single FIFO queue, while each type keeps its own display slot.
 * Show displays immediately if that type's slot is empty and otherwise queues the data. When a
 * notification closes, a merging one is given the next queued data in place. Any other
 * notification frees its slot, and the next queued item is shown one frame later.
 */
using System;
using System.Collections.Generic;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Games;
using Logger = Drarorel.Diagnostics.Logger;

namespace Assets.Scripts.Common.View
{
	public class NotificationManager
	{
		protected INotificationFactory factory;

		protected Dictionary<int, Queue<NotificationData>> typeToQueue;
		protected Dictionary<int, INotification> showing;

		public event Action<int> OnEmptyQueue;

		public virtual void Init(List<List<int>> typeSpecificationsList)
		{
			typeToQueue = new Dictionary<int, Queue<NotificationData>>();
			showing = new Dictionary<int, INotification>();

			foreach (List<int> types in typeSpecificationsList)
			{
				Queue<NotificationData> queue = new Queue<NotificationData>();

				foreach (int type in types)
				{
					// A type listed twice, in any group, makes Dictionary.Add throw.
					typeToQueue.Add(type, queue);
					showing.Add(type, null);
				}
			}
		}
		
		public virtual void Show(NotificationData data)
		{
			// A type not passed to Init throws KeyNotFoundException here.
			if (showing[data.Type] == null)
			{
				showing[data.Type] = factory.GetNotificatiovationBy(data);
				showing[data.Type].OnClose += HandleClose;
				showing[data.Type].Show();
			}
			else
			{
				typeToQueue[data.Type].Enqueue(data);
			}
		}

		private void HandleClose(int type)
		{
			IMergingNotification mergingUI = showing[type] as IMergingNotification;

			if (mergingUI != null && !mergingUI.IsClosing())
			{
				if (typeToQueue[type].Count > 0)
				{
					// The queue is shared by the group, so this may hand over data whose Type
					// differs from the closing slot's type.
					mergingUI.ShowNext(typeToQueue[type].Dequeue());
				}
				else
				{
					// Null tells the merging notification that nothing is left to show.
					mergingUI.ShowNext(null);
				}
			}
			else
			{
				showing[type].OnClose -= HandleClose;
				showing[type] = null;

				if (typeToQueue[type].Count > 0)
				{
					// Showing is deferred to the next frame rather than done inside the close
					// callback.
					CoroutineRunner.Instance.RunCoroutine(ShowOnNextFrame(type));
				}
				else if (OnEmptyQueue != null)
				{
					OnEmptyQueue(type);
				}
			}
		}

		private IEnumerator<object> ShowOnNextFrame(int type)
		{
			yield return 0;
			
			// The count is checked again after the wait instead of trusting the earlier check.
			if (typeToQueue[type].Count > 0)
			{
				// Show routes by the dequeued data's own Type, which can be another type from the
				// same group.
				Show(typeToQueue[type].Dequeue());
			}
		}

		public void Hide(int type, bool force = false)
		{
			if (showing[type] != null)
			{
				showing[type].Hide(force);
			}
		}

		public void HideAll(bool force = false)
		{
			foreach (KeyValuePair<int, INotification> kvp in showing)
			{
				if (kvp.Value != null)
				{
					kvp.Value.Hide(force);
				}
			}
		}
	}
}
