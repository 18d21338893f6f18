using System;

namespace GarraVel
{
    /// <summary>
    /// String-keyed publish/subscribe bus of events; the app registers one EventDispatcher as this
    /// service.
    /// </summary>
    public interface IEventDispatcher
    {
        void Register(string name, Action<Event> listener, int priority);
        void Unregister(string name, Action<Event> listener);
        void Dispatch(Event value);
        void Dispatch<T>(T value) where T : Event;
    }
}
