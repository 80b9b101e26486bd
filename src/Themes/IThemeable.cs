namespace PelteMex.Themes
{
    // Anything can "Theme" by implementing IThemeable
    //  allows an item to give information about itself used in theming as well
    public interface IThemeable
    {
        /// <summary>
        /// Theme and ClassType are read-only; only SubClassId can be set by the caller.
        /// </summary>
        Theme Theme { get; }
        Theme.Class ClassType { get; }
        ThemeSubClassIdRef SubClassId { get; set; }

        /// <summary>
        /// Called to tell the item that a theme property changed.
        /// </summary>
        void ThemePropUpdated();

    }
}
