/*
 * Counting base for the handlers: Collect adds to collectAmount and TryHandle subtracts one,
 * returning true only when the count reaches exactly zero.
 */
using UnityEngine;

namespace GarraVel {
	public abstract class HandlerBase<ActionType, HandlerType> where HandlerType : HandlerBase<ActionType, HandlerType> {

		protected int collectAmount;
		private HandlerType This;

		protected HandlerBase(ActionType onHandle) {
			this.onHandle = onHandle;
			// Cached cast to the concrete type, so Collect can return it for chaining.
			This = this as HandlerType;
		}
		
		protected ActionType onHandle { get; private set; }
		
		protected bool TryHandle() {
			collectAmount--;
			return collectAmount == 0;
		}

		public HandlerType Collect() {
			collectAmount++;
			return This;
		}

		public HandlerType Collect(int amount) {
			collectAmount += amount;
			return This;
		}

		
	}
}
