
/*
 * Contract for a device that types and points for the user. It reports whether an access type can
 * be used and takes key presses and releases by int code or by character. It also takes whole
 * text, mouse buttons and relative moves, and offers Cancel, CancelCurrent and an IsWorking flag.
 */
namespace PelteMex.Interfaces
{
    public interface IAccessITDevice
    {
        /// <summary>
        /// Returns availability as a bool and may set message through ref, so the caller must pass
        /// an assigned string.
        /// </summary>
        bool IsAccessTypeAvailable(ComputerAccessType accessType, ref string message);
        ComputerAccessType AccessType { get; set; }
        ComputerAccessMouseSpeed MouseSpeed { get; set; }

        void AltOutChar(char character);
        void KeyboardPress(int key);
        void KeyboardRelease(int key);
        void KeyboardPressASCII(char character);
        void KeyboardReleaseASCII(char character);
        void KeyboardSendText(string text);
        void MouseButton(ComputerAccessMouseButton buttonPress);
        void MouseMove(int deltaX, int deltaY);

        bool IsWorking {get;}
        void Cancel();
        void CancelCurrent();
    }
}
