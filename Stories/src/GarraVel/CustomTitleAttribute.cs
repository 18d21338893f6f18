/*
 * Property attributes carrying an optional title and tooltip for a field.
 * Conditional("UNITY_EDITOR") keeps them off fields unless that symbol is defined, and
 * CustomTooltip leaves title null.
 */
using System.Diagnostics;
using UnityEngine;

namespace GarraVel
{
	[Conditional("UNITY_EDITOR")]
	public class CustomTitleAttribute : PropertyAttribute
	{
		public readonly string title;
		public readonly string tooltip;

		public CustomTitleAttribute(string customTitle = null, string customTooltip = null)
		{
			title = customTitle;
			tooltip = customTooltip;
		}
	}

	[Conditional("UNITY_EDITOR")]
	public class CustomTooltipAttribute : CustomTitleAttribute
	{
		public CustomTooltipAttribute(string customTooltip) : base(null, customTooltip)
		{
		}
	}
}
