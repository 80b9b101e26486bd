/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace CLI
{
    public delegate void PlaybackCompleteDelegate();
}
