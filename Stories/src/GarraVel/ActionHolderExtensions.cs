using System.Collections.Generic;
using UnityEngine;

namespace GarraVel
{
	/// <summary>
	/// Extensions for collections of ActionHolder. Each holder is a struct, so the collection holds
	/// copies.
	/// </summary>
	public static class ActionHolderExtensions
	{
		#region AddAction
		public static BaseAction StartAction(this ICollection<ActionHolder> list, BaseAction action, GameObject go)
		{
			list.AddAction(action);

			action.Start(go);

			return action;
		}
		public static BaseAction AddAction(this ICollection<ActionHolder> list, BaseAction action)
		{
			var instance = new ActionHolder();
			// SetAction runs on a fresh holder, so nothing is cancelled here.
			instance.SetAction(action);

			list.Add(instance);

			return action;
		}
		#endregion

		#region CancelAction
		/// <summary>
		/// Cancels specific action from the list and remove it.
		/// Removing should works with List.Remove(item) 
		/// </summary>
		public static void CancelAction(this ICollection<ActionHolder> list, BaseAction action)
		{
			foreach (var h in list)
			{
				if (h.Action == action)
				{
					// Cancels a copy. Removal then matches by value equality of the struct.
					h.CancelAction();
					list.Remove(h);
					// The break is required, because removing while enumerating would invalidate
					// the enumerator.
					break;
				}
			}
		}

		/// <summary>
		/// Cancels all actions in the list and clears the collection. 
		/// List should has Clear().
		/// </summary>
		public static void CancelAllActions(this ICollection<ActionHolder> list)
		{
			foreach (var h in list)
			{
				// Every action is aborted before the list is emptied.
				h.CancelAction();
			}

			list.Clear();
		}
		#endregion

		#region CleanupAction
		/// <summary>
		/// Clears only action reference, does not do anything with action itself and remove it from item.
		/// </summary>
		public static void CleanupAction(this ICollection<ActionHolder> list, BaseAction action)
		{
			foreach (var h in list)
			{
				if (h.Action == action)
				{
					// Removes the holder without aborting its action.
					list.Remove(h);
					break;
				}
			}
		}

		/// <summary>
		/// Clears actions in the list and clears the collection. 
		/// List should has Clear(). Does not cancel actions. 
		/// </summary>
		public static void CleanupAllActions(this ICollection<ActionHolder> list)
		{
			list.Clear();
		}
		#endregion
	}
}
