/*
 * Defines event argument types for the capture flow. One carries a command identifier with an
 * optional untyped payload; the other carries the full-screen bitmap, the selected rectangle and
 * the bitmap cut from that area.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ScreenShot
{
    public class CaptureCommandEventArgs : EventArgs
    {
        public CaptureCommandId CommandId { get; }
        public object Parameters { get; }

        /// <summary>
        /// Parameters defaults to null when only a command is given.
        /// </summary>
        public CaptureCommandEventArgs(CaptureCommandId commandId, Object parameters = null)
        {
            this.CommandId = commandId;
            this.Parameters = parameters;
        }
    }

    public sealed class CapturedEventArgs : EventArgs
    {
        /// <summary>
        /// Private setters mean the three values are fixed once constructed.
        /// </summary>
        public Bitmap FullScreenBitmap { get; private set; }
        public Rectangle CapturedArea { get; private set; }
        public Bitmap CapturedBitmap { get; private set; }

        public CapturedEventArgs(Bitmap fullScreenBitmap, Rectangle capturedArea, Bitmap capturedBitmap)
        {
            this.FullScreenBitmap = fullScreenBitmap;
            this.CapturedArea = capturedArea;
            this.CapturedBitmap = capturedBitmap;
        }
    }
}
