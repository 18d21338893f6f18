/*
 * Defines the event objects passed through EventDispatcher, plus typed variants named after a
 * marker type. An event runs its onHandle callback when dispatching has finished and every
 * HandleEnter has been matched by HandleExit, which lets listeners keep the event open for
 * deferred work. Typed events take their dispatch name from the NAME type's simple name and carry
 * up to five readonly payload fields.
 */
namespace GarraVel
{
    using System;

    public class Event : EventDispatcher.IEvent
    {
        public readonly string name;
        public readonly bool cancelable;
        public readonly bool dontLog;


        /// <summary>
        /// Optional callback, run through DataUtils.SafeCall once dispatch has finished and no
        /// handler remains open.
        /// </summary>
        private Action<Event> onHandle;
        /// <summary>
        /// Number of HandleEnter calls not yet matched by a HandleExit.
        /// </summary>
        private int handleCounter;
        private bool dispatchFinished;

        public Event(string name = null, bool cancelable = false, bool dontLog = false) : this(name, null, cancelable, dontLog) { }

        public Event(string name, Action<Event> onHandle, bool cancelable = false, bool dontLog = false)
        {
            // A missing name falls back to the runtime type's full name, so a subclass built
            // without a name dispatches under that name.
            if (string.IsNullOrEmpty(name))
            {
                name = GetType().FullName;
            }

            this.onHandle = onHandle;
            this.name = name;
            this.cancelable = cancelable;
            this.dontLog = dontLog;
        }

        public bool canceled { get; private set; }

        public void Cancel()
        {
            // Canceling makes the dispatcher's loop stop before any later listener runs. A
            // non-cancelable event rejects the request with an exception.
            if (cancelable)
            {
                canceled = true;
            }
            else
            {
                throw new InvalidOperationException("Event is not cancelable.");
            }
        }

        public void HandleEnter()
        {
            ++handleCounter;
        }

        /// <summary>
        /// Each exit rechecks completion, so the callback runs when the last open handler exits
        /// after dispatch. Example: with Enter, Enter, dispatch end, Exit, Exit, the callback fires
        /// on the second Exit.
        /// </summary>
        public void HandleExit()
        {
            --handleCounter;
            TryHandle();
        }

        private void TryHandle()
        {
            if (dispatchFinished && handleCounter == 0)
            {
                DataUtils.SafeCall(onHandle, this);
            }
        }

        void EventDispatcher.IEvent.OnFinishDispatch()
        {
            // If no handler called HandleEnter during dispatch, the counter is zero here and the
            // callback runs at once.
            dispatchFinished = true;
            TryHandle();
        }
    }

    public abstract class EventName<NAME> where NAME : EventName<NAME>
    {
        protected EventName() { }
        /// <summary>
        /// Each marker type NAME derives from EventName&lt;NAME&gt;, and its simple type name
        /// becomes the event name.
        /// </summary>
        public static readonly string Name = typeof(NAME).Name;
    }

    public abstract class EventBase<NAME> : Event where NAME : EventName<NAME>
    {
        /// <summary>
        /// Typed events with the same NAME share this name, so they reach the same listeners
        /// whatever their payload types.
        /// </summary>
        public static readonly string Name = typeof(NAME).Name;

        public EventBase(bool cancelable = false) : base(Name, cancelable, false) { }
    }

    public class Event<NAME> : EventBase<NAME> where NAME : EventName<NAME>
    {
        public Event(bool cancelable = false) : base(cancelable) { }
    }

    public class Event<NAME, T> : EventBase<NAME> where NAME : EventName<NAME>
    {
        public readonly T o1;

        public Event(T o1, bool cancelable = false) : base(cancelable)
        {
            this.o1 = o1;
        }
    }
    
    public class Event<NAME, T1, T2> : EventBase<NAME> where NAME : EventName<NAME>
    {
        public readonly T1 o1;
        public readonly T2 o2;

        public Event(T1 o1, T2 o2, bool cancelable = false) : base(cancelable)
        {
            this.o1 = o1;
            this.o2 = o2;
        }
    }

    public class Event<NAME, T1, T2, T3> : EventBase<NAME> where NAME : EventName<NAME>
    {
        public readonly T1 o1;
        public readonly T2 o2;
        public readonly T3 o3;

        public Event(T1 o1, T2 o2, T3 o3, bool cancelable = false) : base(cancelable)
        {
            this.o1 = o1;
            this.o2 = o2;
            this.o3 = o3;
        }
    }

    public class Event<NAME, T1, T2, T3, T4> : EventBase<NAME> where NAME : EventName<NAME>
    {
        public readonly T1 o1;
        public readonly T2 o2;
        public readonly T3 o3;
        public readonly T4 o4;

        public Event(T1 o1, T2 o2, T3 o3, T4 o4, bool cancelable = false) : base(cancelable)
        {
            this.o1 = o1;
            this.o2 = o2;
            this.o3 = o3;
            this.o4 = o4;
        }
    }

    public class Event<NAME, T1, T2, T3, T4, T5> : EventBase<NAME> where NAME : EventName<NAME>
    {
        public readonly T1 o1;
        public readonly T2 o2;
        public readonly T3 o3;
        public readonly T4 o4;
        public readonly T5 o5;

        public Event(T1 o1, T2 o2, T3 o3, T4 o4, T5 o5, bool cancelable = false) : base(cancelable)
        {
            this.o1 = o1;
            this.o2 = o2;
            this.o3 = o3;
            this.o4 = o4;
            this.o5 = o5;
        }
    }
}
