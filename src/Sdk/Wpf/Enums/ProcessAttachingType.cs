namespace Plugin.Sdk.Wpf.Enums
{
    /// <summary>
    /// Which window a plug-in window is attached to.
    /// </summary>
    public enum ProcessAttachingType
    {
        /// <summary>
        /// Owned by the front's main window, so it stays above the front.
        /// </summary>
        ToIikoFront
    }
}
