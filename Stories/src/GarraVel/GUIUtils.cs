/*
 * Makes IMGUI state changes reversible: each Push method saves the current GUI color, background
 * color, content color, enabled flag or tooltip on its own static list, then sets the new value.
 * The matching Pop restores the saved value. The scoped helpers wrap an action between a push and
 * a pop and run it through SafeCall, so an exception is logged and the pop still runs. The lists
 * are shared static state, so each push must be paired with a pop in the same pass. Toggle,
 * IntField and LayoutList are layout controls built on these helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GarraVel {
	
	public static class GUIUtils {

		public static readonly GUILayoutOption GUIActionButtonOption = GUILayout.Width(25);
		public static readonly GUILayoutOption GUISmallToggleOption = GUILayout.Width(10);

		private static readonly List<Color> colors = new List<Color>();
		private static readonly List<Color> backgroundColors = new List<Color>();
		private static readonly List<Color> contentColors = new List<Color>();
		private static readonly List<bool> enabledStack = new List<bool>();
		private static readonly List<string> tooltips = new List<string>();

		/// <summary>
		/// Lists every save stack so CheckForUnbalancedAttributes can scan and clear them together;
		/// a new stack must be added here to be checked.
		/// </summary>
		private static readonly IList[] stacks = {
			colors, backgroundColors, contentColors, enabledStack, tooltips
		};
		
		/// <summary>
		/// Registers only in play mode; the delegate is stored in te once, so that same instance is
		/// the one added to ApplicationUtils.onUpdate.
		/// </summary>
		static GUIUtils() {
			if (Application.isPlaying) {
				if (te == null) te = CheckForUnbalancedAttributes;
				ApplicationUtils.onUpdate += te;
			}
		}

		/// <summary>
		/// The background color is restored after the action even if it throws, because SafeCall
		/// catches and logs the exception.
		/// </summary>
		public static void GUIBackgroundColor(Color color, System.Action action) {
			PushGUIBackgroundColor(color);
			SafeCall(action);
			PopGUIBackgroundColor();
		}

		public static void GUIColor(Color color, System.Action action) {
			PushGUIColor(color);
			SafeCall(action);
			PopGUIColor();
		}

		public static void GUIEnabled(bool enabled, System.Action action) {
			PushGUIEnabled(enabled);
			SafeCall(action);
			PopGUIEnabled();
		}
		
		/// <summary>
		/// forceEnabled lets the action run enabled even inside an already disabled region; see
		/// PushGUIEnabled.
		/// </summary>
		public static void GUIEnabled(bool enabled, bool forceEnabled, System.Action action) {
			PushGUIEnabled(enabled, forceEnabled);
			SafeCall(action);
			PopGUIEnabled();
		}

		/// <summary>
		/// The current tooltip is saved first so PopGUITooltip can restore it.
		/// </summary>
		public static void PushGUITooltip(string value) {
			tooltips.Push(GUI.tooltip);
			GUI.tooltip = value;
		}
		
		/// <summary>
		/// Unlike PopGUIColor, an unbalanced pop here does not throw; GUI.tooltip changes only when
		/// TryPop reports a value.
		/// </summary>
		public static void PopGUITooltip() {
			string color;
			if (tooltips.TryPop(out color)) {
				GUI.tooltip = color;
			}
		}

		public static void GUITooltip(string value, System.Action action) {
			PushGUITooltip(value);
			SafeCall(action);
			PopGUITooltip();
		}
		
		public static void PushGUIColor(Color color) {
			// Warns when the stack grows very deep but still pushes.
			CheckStack(colors);
			colors.Add(GUI.color);
			GUI.color = color;
		}
		
		/// <summary>
		/// Restores the most recently saved color; popping more times than pushing throws
		/// InvalidOperationException.
		/// </summary>
		public static void PopGUIColor() {
			if (colors.Count > 0) {
				var index = colors.Count - 1;
				GUI.color = colors[index];
				colors.RemoveAt(index);
			}
			else {
				throw new System.InvalidOperationException("Can't pop color. Stack is empty.");
			}
		}

		public static void PushGUIBackgroundColor(Color color) {
			backgroundColors.Push(GUI.backgroundColor);
			GUI.backgroundColor = color;
		}
		
		public static void PopGUIBackgroundColor() {
			Color color;
			if (backgroundColors.TryPop(out color)) {
				GUI.backgroundColor = color;
			}
		}

		public static void PushGUIContentColor(Color color) {
			contentColors.Push(GUI.contentColor);
			GUI.contentColor = color;
		}
		
		public static void PopGUIContentColor() {
			Color color;
			if (contentColors.TryPop(out color)) {
				GUI.contentColor = color;
			}
		}
		
		public static void PushGUIEnabled(bool enabled) {
			PushGUIEnabled(enabled, false);
		}
		
		/// <summary>
		/// Disabled state wins by default: if GUI is already disabled, the request is ignored
		/// unless forceEnableIfDisabled is set. Example: inside PushGUIEnabled(false),
		/// PushGUIEnabled(true) leaves GUI.enabled false, while PushGUIEnabled(true, true) sets it
		/// true. Either way the previous value is saved, so the pop restores it exactly.
		/// </summary>
		public static void PushGUIEnabled(bool enabled, bool forceEnableIfDisabled) {
			CheckStack(enabledStack);
			enabledStack.Add(GUI.enabled);
			if (GUI.enabled) {
				GUI.enabled = enabled;
			}
			else {
				if (forceEnableIfDisabled) GUI.enabled = enabled;
			}
		}
		
		/// <summary>
		/// Same throw-on-empty rule as PopGUIColor.
		/// </summary>
		public static void PopGUIEnabled() {
			if (enabledStack.Count > 0) {
				var index = enabledStack.Count - 1;
				GUI.enabled = enabledStack[index];
				enabledStack.RemoveAt(index);
			}
			else {
				throw new System.InvalidOperationException("Can't pop enabled status. Stack is empty.");
			}
		}
		
		#region Custom Controls
		
		[System.Obsolete("Use Toggle.")]
		public static bool BetterToggle(string label, bool value) {
			return Toggle(label, value);
		}

		[System.Obsolete("Use Toggle.")]
		public static bool BetterToggle(GUIContent content, bool value) {
			return Toggle(content, value);
		}

		/// <summary>
		/// Draws an empty-labelled small checkbox followed by the label as a left-aligned button,
		/// so clicking the text also toggles; a label click returns the inverse of the passed-in
		/// value.
		/// </summary>
		public static bool Toggle(string label, bool value, params GUILayoutOption[] options) {
			GUILayout.BeginHorizontal();
			var backingToggle = GUILayout.Toggle(value, string.Empty, GUISmallToggleOption);
			if (GUILayout.Button(label, GetToggleStyle(), options)) backingToggle = !value;
			GUILayout.EndHorizontal();
			return backingToggle;
		}

		public static bool Toggle(GUIContent content, bool value, params GUILayoutOption[] options) {
			GUILayout.BeginHorizontal();
			var backingToggle = GUILayout.Toggle(value, string.Empty, GUISmallToggleOption);
			if (GUILayout.Button(content, GetToggleStyle(), options)) backingToggle = !value;
			GUILayout.EndHorizontal();
			return backingToggle;
		}

		/// <summary>
		/// Shows the number as text and returns the parsed result; text that does not parse keeps
		/// the old value, e.g. 5 edited to "5a" or cleared returns 5.
		/// </summary>
		public static int IntField(int value, params GUILayoutOption[] options) {
			var result = GUILayout.TextField(value.ToString(), options);
			int intValue;
			if (int.TryParse(result, out intValue)) return intValue;
			return value;
		}

		public static int IntField(int value, GUIStyle style, params GUILayoutOption[] options) {
			var result = GUILayout.TextField(value.ToString(), style, options);
			int intValue;
			if (int.TryParse(result, out intValue)) return intValue;
			return value;
		}

		public delegate void DrawListLayoutElement<T>(IList<T> list, T element, int index, bool first, bool last);
		public delegate void AddListLayoutElement<T>(IList<T> list);
		public delegate void RemoveListLayoutElement<T>(IList<T> list, int index);
		
		/// <summary>
		/// The caller must store the returned scroll position and pass it back on the next call for
		/// scrolling to persist. The "+" and "-" buttons appear only when their callbacks are
		/// given.
		/// </summary>
		public static Vector2 LayoutList<T>(Vector2 scrollPosition, IList<T> list, string title, DrawListLayoutElement<T> drawElement,
			AddListLayoutElement<T> onAddClick = null, RemoveListLayoutElement<T> onRemoveClick = null, bool useScrollLayout = true, bool drawElementFrame = true) {

			GUILayout.BeginHorizontal();
			GUILayout.Label(!string.IsNullOrEmpty(title)? title : "List");
			// The push and pop around the button tint only that button and keep the color stack
			// balanced.
			PushGUIColor(Color.green);
			if (onAddClick != null && GUILayout.Button("+", GUIActionButtonOption)) {
				onAddClick(list);
			}
			PopGUIColor();
			GUILayout.EndHorizontal();

			if (useScrollLayout) scrollPosition = GUILayout.BeginScrollView(scrollPosition);	
			// list.Count is read on every iteration because onRemoveClick may shrink the list
			// mid-loop.
			for (var i = 0; i < list.Count; i++) {
				if (drawElementFrame) {
					GUILayout.BeginHorizontal("box");
				}
				else {
					GUILayout.BeginHorizontal();
				}
				GUILayout.BeginVertical();
				drawElement(list, list[i], i, i == 0, i == list.Count - 1);
				GUILayout.EndVertical();
				PushGUIColor(Color.red);
				if (onRemoveClick != null && GUILayout.Button("-", GUIActionButtonOption)) {
					var count = list.Count;
					onRemoveClick(list, i);
					// Steps back one index when the callback actually removed an item, so the
					// element that shifted into slot i is drawn next instead of skipped; e.g.
					// removing index 2 of 5 leaves 4 items and draws the old index 3 as the new
					// index 2.
					if (count > list.Count) i--;
				}
				PopGUIColor();
				GUILayout.EndHorizontal();
			}
			
			if (useScrollLayout) GUILayout.EndScrollView();

			return scrollPosition;
		}
		
		#endregion

		#region Internal

		/// <summary>
		/// Runs each time ApplicationUtils.onUpdate fires while playing; it logs a warning for each
		/// non-empty stack and empties it, so a leaked push does not carry its saved state into
		/// later GUI passes.
		/// </summary>
		public static void CheckForUnbalancedAttributes() {
			for (var i = 0; i < stacks.Length; i++) {
				var stack = stacks[i];
				if (stack != null && stack.Count > 0) {
					Debug.LogWarning(string.Format("Some unbalanced push/pop attributes managed by {0}.", typeof(GUIUtils).FullName));
					stack.Clear();
				}
			}
		}

		private static void CheckStack<T>(List<T> stack) {
			if (stack.Count >= 10000) Debug.LogWarning("Many PushGUIColor cals without PopGUIColor.");
		}

		/// <summary>
		/// Exceptions from the action, and a null action, are logged rather than thrown, which is
		/// what lets the scoped helpers always reach their pop.
		/// </summary>
		private static void SafeCall(System.Action action) {
			try {
				if (action != null) action();
				else Debug.LogException(new System.ArgumentNullException("action"));
			}
			catch (System.Exception ex) {
				Debug.LogException(ex);
			}
		}

		private static GUIStyle toggleStyle;

		/// <summary>
		/// Built once on first use as a copy of the current skin's label style, aligned
		/// middle-left.
		/// </summary>
		private static GUIStyle GetToggleStyle() {
			if (toggleStyle == null) {
				toggleStyle = new GUIStyle(GUI.skin.label);
				toggleStyle.alignment = TextAnchor.MiddleLeft;
			}
			return toggleStyle;
		}

		private static System.Action te;

		#endregion

	}
}
