// Stand-in for Prism.Events (Prism.Core), which the package registry does not serve: an event
// aggregator that hands each published payload to every subscriber, on the publisher's thread.
namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> events = new Dictionary<Type, object>();

        public TEvent GetEvent<TEvent>() where TEvent : new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEvent), out object pubSubEvent))
                {
                    pubSubEvent = new TEvent();
                    events.Add(typeof(TEvent), pubSubEvent);
                }
                return (TEvent)pubSubEvent;
            }
        }
    }

    public class PubSubEvent<TPayload>
    {
        private readonly List<Action<TPayload>> subscribers = new List<Action<TPayload>>();

        /// <summary>
        /// Unlike Prism, whose Subscribe returns a SubscriptionToken for Unsubscribe, this returns
        /// nothing and offers no Unsubscribe, so handlers stay attached.
        /// </summary>
        public void Subscribe(Action<TPayload> action)
        {
            lock (subscribers)
            {
                subscribers.Add(action);
            }
        }

        public void Publish(TPayload payload)
        {
            List<Action<TPayload>> actions;
            lock (subscribers)
            {
                actions = subscribers.ToList();
            }
            actions.ForEach(action => action(payload));
        }
    }
}
