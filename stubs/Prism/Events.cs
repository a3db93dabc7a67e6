// Stands in for Prism's event aggregator (Prism.Events), written from the app's calls. As in Prism's
// default subscription, a subscriber is held weakly: a subscriber object that nothing else keeps alive
// stops receiving events once collected. Events are delivered on the publisher's thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        /// <summary>The single instance of <typeparamref name="TEventType"/> for this aggregator.</summary>
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    internal sealed class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>Identifies one subscription, to unsubscribe it.</summary>
    public class SubscriptionToken
    {
        /// <summary>
        /// Unlike Prism's token, this one is not disposable. A subscription ends only through
        /// Unsubscribe or when its weakly held subscriber is collected.
        /// </summary>
        internal SubscriptionToken()
        {
        }
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Token == token);
        }

        internal SubscriptionToken SubscribeInternal(Delegate action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            var subscription = new Subscription(action);
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return subscription.Token;
        }

        /// <summary>Removes the first subscription made with the same method on the same object.</summary>
        internal void UnsubscribeInternal(Delegate action)
        {
            if (action == null)
                return;
            lock (_subscriptions)
            {
                var match = _subscriptions.FirstOrDefault(s => s.Matches(action));
                if (match != null)
                    _subscriptions.Remove(match);
            }
        }

        internal void PublishInternal(object[] arguments)
        {
            Subscription[] current;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => !s.IsAlive);
                current = _subscriptions.ToArray();
            }
            foreach (var subscription in current)
                subscription.Invoke(arguments);
        }

        private sealed class Subscription
        {
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly bool _isStatic;

            internal Subscription(Delegate action)
            {
                _isStatic = action.Target == null;
                _target = _isStatic ? null : new WeakReference(action.Target);
                _method = action.Method;
                Token = new SubscriptionToken();
            }

            internal SubscriptionToken Token { get; }

            internal bool IsAlive => _isStatic || _target.IsAlive;

            internal bool Matches(Delegate action)
            {
                if (action.Method != _method)
                    return false;
                return _isStatic ? action.Target == null : ReferenceEquals(_target.Target, action.Target);
            }

            internal void Invoke(object[] arguments)
            {
                object target = null;
                if (!_isStatic)
                {
                    target = _target.Target;
                    if (target == null)
                        return;
                }
                try
                {
                    _method.Invoke(target, arguments);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }

    /// <summary>An event without payload.</summary>
    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => SubscribeInternal(action);

        public void Unsubscribe(Action subscriber) => UnsubscribeInternal(subscriber);

        public void Publish() => PublishInternal(Array.Empty<object>());
    }

    /// <summary>An event carrying a <typeparamref name="TPayload"/>.</summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Prism's Subscribe overloads with a ThreadOption, keepSubscriberReferenceAlive or a
        /// filter predicate are absent, so a caller cannot ask for a strong reference, UI-thread
        /// delivery or filtering.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action) => SubscribeInternal(action);

        public void Unsubscribe(Action<TPayload> subscriber) => UnsubscribeInternal(subscriber);

        public void Publish(TPayload payload) => PublishInternal(new object[] { payload });
    }
}
