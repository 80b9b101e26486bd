namespace PelteMex.AtlasTheme
{
    /// <summary>
    /// Named theme colors for different utilities and global "feel".
    /// </summary>
    enum AtlasThemeColor
    {
        /// <summary>
        /// Members carry no explicit values, so inserting one shifts every later entry and changes
        /// any stored number.
        /// </summary>
        Background1, // background of a theme based object
        Text1, // text of a theme based object
        Background2, // background color of a theme based button/block
        Text2, // text of a theme based button/block
        Accent1, // accent color
        Accent2, // secondary accent color
        Accent3,
        Accent4,
        Accent5,
        Accent6
    }
}
