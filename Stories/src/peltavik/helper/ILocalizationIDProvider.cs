namespace peltavik.helper {
    /// <summary>
    /// The returned ID is used to look up the localized string that replaces this element's text.
    /// </summary>
    public interface ILocalizationIDProvider {
        /// <summary>
        /// returns the ID for a Text type element for it to be updated automatically with the current localized value 
        /// </summary>
        string GetTextID();
    }
}
