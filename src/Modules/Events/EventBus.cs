using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Kiwi.Platform.Modules.Events
{
    /// <summary>
    /// Delivers each sent event, on the sender's thread, to the live subscribers of its type.
    /// A subscription ends when its IDisposable is disposed.
    /// </summary>
    public class EventBus
    {
        public static EventBus Instance { get; } = new EventBus();

        private readonly Subject<object> _events = new Subject<object>();

        public void SendEvent<T>(string senderModule, string senderName, string senderVersion, T evt)
        {
            _events.OnNext(evt);
        }

        public IDisposable SubscribeToEvent<T>(SubscribingModules modules, Action<T> onEvent)
        {
            return _events.OfType<T>().Subscribe(onEvent);
        }
    }

    public enum SubscribingModules
    {
        All
    }
}
