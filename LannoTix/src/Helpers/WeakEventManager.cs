/*
 * Keeps event handlers without holding their subscribers alive. Each subscription stores the
 * target through a WeakReference together with the handler's MethodInfo, and a null target stands
 * for a static handler. HandleEvent invokes handlers whose targets are still alive and drops those
 * whose targets were collected. Remove matches entries by target and method name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace LannoTix.Helpers
{
	[Preserve(AllMembers = true)]
	public class WeakEventManager
	{
		readonly List<Subscription> _listeners = new List<Subscription>();

		struct Subscription
		{
			public readonly WeakReference Subscriber;
			public readonly MethodInfo Handler;

			public Subscription(WeakReference subscriber, MethodInfo handler)
			{
				Subscriber = subscriber;
				// A null handler is rejected at subscription time instead of failing later on
				// invoke.
				Handler = handler ?? throw new ArgumentNullException(nameof(handler));
			}


			public override string ToString()
			{
				return Subscriber.Target?.ToString() ?? base.ToString();
			}
		}

		public void Remove(object target, MethodInfo methodInfo)
		{
			// Iterates from the end so removing an entry does not shift the entries still to be
			// visited.
			for (var i = _listeners.Count; i > 0; i--)
			{
				var listener = _listeners[i - 1];
				// Matching uses the method name only, so overloads with the same name on the same
				// target are all removed.
				if (listener.Subscriber?.Target != target || listener.Handler.Name != methodInfo.Name)
					continue;

				_listeners.Remove(listener);
			}
		}

		public void Add(object target, MethodInfo methodInfo)
		{
			_listeners.Add(new Subscription(target != null ? new WeakReference(target) : null, methodInfo));
		}

		public void HandleEvent(object sender, params object[] parameters)
		{
			var invokeList = new List<Tuple<object, MethodInfo>>();
			var toRemove = new List<Subscription>();

			foreach (var subscription in _listeners)
			{
				if (subscription.Subscriber == null)
				{
					// A null Subscriber marks a static method, invoked with a null target and
					// never pruned.
					invokeList.Add(Tuple.Create(default(object), subscription.Handler));
					continue;
				}


				var subscriber = subscription.Subscriber.Target;

				if (subscriber == null)
					toRemove.Add(subscription);
				else
					invokeList.Add(Tuple.Create(subscriber, subscription.Handler));
			}

			// Collected subscribers are pruned before any handler runs.
			foreach (var subscription in toRemove)
				_listeners.Remove(subscription);

			// Invocation works from the snapshot, so a handler may Add or Remove without
			// disturbing the loop. An exception from a handler surfaces as
			// TargetInvocationException and stops the remaining handlers.
			foreach (var tuple in invokeList)
				tuple.Item2.Invoke(tuple.Item1, parameters);
		}
	}
}
