namespace AppTemplateMaxi
{
	/// <summary>
	/// Popup prefab names of the template's sample states.
	/// </summary>
	public enum PopupNames
	{
		SampleResultPopup
	}
}
