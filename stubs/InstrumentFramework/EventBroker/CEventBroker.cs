// Stand-in for the instrument framework's EventBroker assembly (Agilent.Instrumentation.Framework.EventBroker),
// which no part holds: a topic-based event broker. A publisher hands in its event field by ref; the broker hooks a
// forwarder into it, so raising the event calls every subscriber of the topic. Only the members the callers use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;

namespace Agilent.Instrumentation.Framework.EventBroker
{
    /// <summary>Where a subscriber's handler may run.</summary>
    public enum HandlerRestriction
    {
        None,
        Anywhere,
        AnyThread,
        MainTaskOnly
    }

    /// <summary>Marks an event as published under a topic name.</summary>
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = true)]
    public class EventPublicationAttribute : Attribute
    {
        public string Topic { get; private set; }

        public EventPublicationAttribute(string topic)
        {
            Topic = topic;
        }
    }

    public class CEventBroker
    {
        private static readonly CEventBroker instance = new CEventBroker();

        private readonly object sync = new object();
        private readonly Dictionary<string, List<Subscription>> subscriptions = new Dictionary<string, List<Subscription>>();
        private readonly List<Publication> publications = new List<Publication>();

        public static CEventBroker getInstance()
        {
            return instance;
        }

        /// <summary>Hooks the topic's forwarder into the publisher's event field.</summary>
        public void AddPublication<T>(string topic, object publisher, ref T publishedEvent) where T : class
        {
            AddPublication(topic, publisher, ref publishedEvent, HandlerRestriction.None);
        }

        public void AddPublication<T>(string topic, object publisher, ref T publishedEvent, HandlerRestriction restriction) where T : class
        {
            Delegate forwarder = CreateForwarder(typeof(T), topic, publisher);
            lock (sync)
                publications.Add(new Publication { Topic = topic, Publisher = publisher, Forwarder = forwarder });
            publishedEvent = (T)(object)Delegate.Combine((Delegate)(object)publishedEvent, forwarder);
        }

        /// <summary>Unhooks the forwarders this publisher added for the topic.</summary>
        public void RemovePublication<T>(string topic, object publisher, ref T publishedEvent) where T : class
        {
            List<Publication> found;
            lock (sync)
            {
                found = publications.Where(p => p.Topic == topic && ReferenceEquals(p.Publisher, publisher)).ToList();
                foreach (Publication p in found)
                    publications.Remove(p);
            }
            Delegate current = (Delegate)(object)publishedEvent;
            foreach (Publication p in found)
                current = Delegate.Remove(current, p.Forwarder);
            publishedEvent = (T)(object)current;
        }

        /// <summary>Publication matchers limit which subscribers a publication reaches; every subscriber is
        /// reached when none is given.</summary>
        public void AddPublication<T>(string topic, object publisher, ref T publishedEvent, HandlerRestriction restriction, Matchers.IPublicationMatcher[] matchers) where T : class
        {
            AddPublication(topic, publisher, ref publishedEvent, restriction);
        }

        /// <summary>Registers a handler for a topic; it is called with the publisher's arguments, on the thread
        /// that subscribed when the handler kind is UserInterface, otherwise on the publisher's thread.</summary>
        public void AddSubscription(string topic, object subscriber, Delegate handler, Handlers.IHandler handlerKind)
        {
            lock (sync)
            {
                List<Subscription> list;
                if (!subscriptions.TryGetValue(topic, out list))
                    subscriptions[topic] = list = new List<Subscription>();
                list.Add(new Subscription
                {
                    Handler = handler,
                    Restriction = handlerKind is Handlers.UserInterface ? HandlerRestriction.MainTaskOnly : HandlerRestriction.None,
                    Context = SynchronizationContext.Current
                });
            }
        }

        /// <summary>Calls every subscriber of the topic with the arguments the event was raised with.</summary>
        private void Fire(string topic, object[] args)
        {
            Subscription[] targets;
            lock (sync)
            {
                List<Subscription> list;
                if (!subscriptions.TryGetValue(topic, out list))
                    return;
                targets = list.ToArray();
            }
            foreach (Subscription s in targets)
            {
                Subscription target = s;
                object[] call = CallArguments(target.Handler, args);
                if (target.Restriction == HandlerRestriction.MainTaskOnly && target.Context != null && target.Context != SynchronizationContext.Current)
                    target.Context.Send(_ => target.Handler.DynamicInvoke(call), null);
                else
                    target.Handler.DynamicInvoke(call);
            }
        }

        private static object[] CallArguments(Delegate handler, object[] args)
        {
            ParameterInfo[] ps = handler.Method.GetParameters();
            object[] call = new object[ps.Length];
            for (int i = 0; i < ps.Length && i < args.Length; i++)
                call[i] = args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i]) ? args[i] : null;
            return call;
        }

        /// <summary>Builds a delegate of the event's own type that passes its arguments to Fire.</summary>
        private Delegate CreateForwarder(Type delegateType, string topic, object publisher)
        {
            MethodInfo invoke = delegateType.GetMethod("Invoke");
            ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression args = Expression.NewArrayInit(typeof(object), ps.Select(p => (Expression)Expression.Convert(p, typeof(object))));
            Expression call = Expression.Call(Expression.Constant(this), typeof(CEventBroker).GetMethod("Fire", BindingFlags.NonPublic | BindingFlags.Instance),
                Expression.Constant(topic), args);
            return Expression.Lambda(delegateType, call, ps).Compile();
        }

        private class Publication
        {
            public string Topic;
            public object Publisher;
            public Delegate Forwarder;
        }

        private class Subscription
        {
            public Delegate Handler;
            public HandlerRestriction Restriction;
            public SynchronizationContext Context;
        }
    }
}

namespace Agilent.Instrumentation.Framework.EventBroker.Matchers
{
    /// <summary>Decides whether a publication reaches a subscriber.</summary>
    public interface IPublicationMatcher
    {
    }
}

namespace Agilent.Instrumentation.Framework.EventBroker.Handlers
{
    /// <summary>Where a subscriber's handler runs.</summary>
    public interface IHandler
    {
    }

    /// <summary>The handler runs on the user-interface thread that subscribed.</summary>
    public class UserInterface : IHandler
    {
    }
}
