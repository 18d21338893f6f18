/*
 * Runs a stored action, with zero to four arguments captured at construction, once a collected
 * count of calls has been used up. Callers raise the count with Collect, which returns the
 * concrete handler so calls can be chained, and each Handle lowers it by one. The action runs
 * through SafeCall only on the Handle that brings the count to exactly zero; for example, after
 * Collect(3) the third Handle call runs it.
 */
using GarraVel;
using System;

namespace GarraVel {

	public class Handler : HandlerBase<Action, Handler> {
		public Handler(Action onHandle) : base(onHandle) {}
		
		public void Handle() {
			// With no prior Collect the count goes negative here and the action does not run.
			if (TryHandle()) {
				onHandle.SafeCall();
			}
		}
	}

	public sealed class Handler<T> : HandlerBase<Action<T>, Handler<T>> {
		private T a;
		public Handler(Action<T> onHandle, T arg) : base(onHandle) {
			a = arg;
		}
		
		public void Handle() {
			if (TryHandle()) {
				onHandle.SafeCall(a);
			}
		}
	}

	public sealed class Handler<T1, T2> : HandlerBase<Action<T1, T2>, Handler<T1, T2>> {
		private T1 a1;
		private T2 a2;
		public Handler(Action<T1, T2> onHandle, T1 arg1, T2 arg2) : base(onHandle) {
			a1 = arg1;
			a2 = arg2;
		}
		
		public void Handle() {
			if (TryHandle()) {
				onHandle.SafeCall(a1, a2);
			}
		}
	}
	
	public sealed class Handler<T1, T2, T3> : HandlerBase<Action<T1, T2, T3>, Handler<T1, T2, T3>> {
		private T1 a1;
		private T2 a2;
		private T3 a3;
		public Handler(Action<T1, T2, T3> onHandle, T1 arg1, T2 arg2, T3 arg3) : base(onHandle) {
			a1 = arg1;
			a2 = arg2;
			a3 = arg3;
		}
		
		public void Handle() {
			if (TryHandle()) {
				onHandle.SafeCall(a1, a2, a3);
			}
		}
	}
	
	public sealed class Handler<T1, T2, T3, T4> : HandlerBase<Action<T1, T2, T3, T4>, Handler<T1, T2, T3, T4>> {
		private T1 a1;
		private T2 a2;
		private T3 a3;
		private T4 a4;
		public Handler(Action<T1, T2, T3, T4> onHandle, T1 arg1, T2 arg2, T3 arg3, T4 arg4) : base(onHandle) {
			a1 = arg1;
			a2 = arg2;
			a3 = arg3;
			a4 = arg4;
		}
		
		public void Handle() {
			if (TryHandle()) {
				onHandle.SafeCall(a1, a2, a3, a4);
			}
		}
	}
}
