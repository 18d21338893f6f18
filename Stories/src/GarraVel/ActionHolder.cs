using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Stores BaseAction and token. Expose functionality to determe if action is still active.
	/// As struct in contrast to class there is no garbage allocation, avoids monitoring by GC, no need to clean in contrast to collection of classes.
	/// </summary>
	public struct ActionHolder
	{
		private BaseAction action;
		/// <summary>
		/// The action's token captured at set time. If the action's token changes later, this
		/// holder no longer counts as active.
		/// </summary>
		private ulong actionToken;

		public BaseAction Action
		{
			get
			{
				return this.action;
			}
		}

		public ulong ActionToken
		{
			get
			{
				return this.actionToken;
			}
		}

		public bool IsSet
		{
			get
			{
				return !(this.action == null);
			}
		}

		public bool IsActive
		{
			get
			{
				// Active only while it is still the same run of the action, captured by the token,
				// and that run reports active.
				return this.action != null && this.action.token == this.actionToken && this.action.active;
			}
		}

		/// <summary>
		/// Starts the action. Same as SetAction + Action.Start. Should not POOL action when action is not created as new instance for invocation.
		/// </summary>
		public void StartAction(BaseAction action, GameObject go)
		{
			this.SetAction(action);

			action.Start(go);
		}

		
		/// <summary>
		/// Sets the action. Assumes Action will be started appropriatly. Should not POOL action when action is not created as new instance for invocation.
		/// </summary>
		public void SetAction(BaseAction action)
		{
			// Any previous action is aborted before it is replaced.
			this.CancelAction();

			this.action = action;
			this.actionToken = action.token;
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
		private void SetActionDebug(BaseAction action)
		{
			if (action == null)
			{
				throw new System.ArgumentNullException();
			}
		}

		/// <summary>
		/// Cancels action.
		/// </summary>
		public void CancelAction()
		{
			var a = this.action;

			if (a != null)
			{
				var t = this.actionToken;
				
				// Cleared before Abort so a callback during Abort sees this holder as unset.
				this.action = null;

				// Abort gets the stored token, so the action can tell which run is being aborted.
				a.Abort(t);
			}
		}

		/// <summary>
		/// Drops the reference without aborting the action.
		/// </summary>
		public void Cleanup()
		{
			this.action = null;
		}
	}
}
