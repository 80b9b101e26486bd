/*
 * Enums for driving the mouse and keyboard through computer access commands: pointer direction,
 * button action, movement speed and key action.
 */
namespace PelteMex.Interfaces
{
    public enum ComputerAccessMouseDir
    {
        /// <summary>
        /// Values run clockwise around the compass, from North at 0 to Northwest at 7.
        /// </summary>
        North = 0,
        Northeast,
        East,
        Southeast,
        South,
        Southwest,
        West,
        Northwest
    };

    public enum ComputerAccessMouseButton
    {
        PressLeft = 0,
        PressRight,
        ReleaseLeft,
        ReleaseRight,
        ClickLeft,
        ClickRight,
        DblClickLeft,
        DblClickRight
    };

    public enum ComputerAccessMouseSpeed
    {
        Slow = 0,
        Medium,
        Fast,    //if nulls were allowed, this would need to be a nullable enum, BTW
    };

    public enum ComputerAccessKeyType
    {
        Press,
        Release,
        PressRelease
    };
}
