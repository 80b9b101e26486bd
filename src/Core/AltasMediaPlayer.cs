using System;
using System.Drawing;
using System.Runtime.Remoting;
using CLI;

namespace PelteMex.Core
{
    /// <summary>
    /// Wraps DirectX Media functionality for handling image overlays, rendering video and playing audio
    /// </summary>
    public class AltasMediaPlayer : MediaPlayer
    {
        /// <summary>
        /// Adds nothing to MediaPlayer and keeps its constructor.
        /// </summary>
        public AltasMediaPlayer(IntPtr hWndClip, Rectangle boundingBox) : base(hWndClip, boundingBox) {
        }
    }
}
