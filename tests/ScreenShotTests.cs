/*
 * Drives the screenshot plugin through its JavaScript-facing methods and through its selection
 * form. ScreenShotObject's capture and captureScreen are called with a V8 callback function
 * appended after any options. The values passed to that callback are collected, and their base64
 * images are decoded to check size and format. CaptureFormTests uses CaptureForm directly to check
 * selection geometry, toolbar placement, and how the toolbar buttons and double-click set the
 * dialog result and the captured bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Chromium.Remote;
using Chromium.Remote.Event;
using JaltaVan.Plugin.ScreenShot;
using ScreenShot;
using Xunit;

namespace JaltaVan.Tests
{
    public class ScreenShotTests
    {
        /// <summary>
        /// Appends a V8 function that adds its arguments to received and returns null, runs the
        /// plugin method on the resulting event args, and returns them so ReturnValue can be read.
        /// </summary>
        private static CfrV8HandlerExecuteEventArgs Call(Action<CfrV8HandlerExecuteEventArgs> function, List<CfrV8Value> received, params CfrV8Value[] arguments)
        {
            var callback = CfrV8Value.CreateFunction((self, args) => { received.AddRange(args); return null; });
            var e = new CfrV8HandlerExecuteEventArgs(arguments.Concat(new[] { callback }).ToArray());
            function(e);
            return e;
        }

        /// <summary>
        /// Image.FromStream needs its stream to stay open for the image's lifetime, so the
        /// MemoryStream is left to the image.
        /// </summary>
        private static Image Decode(string base64)
        {
            return Image.FromStream(new MemoryStream(Convert.FromBase64String(base64)));
        }

        [Fact]
        public void Capture_PassesTheSelectionAsBase64Jpeg()
        {
            var received = new List<CfrV8Value>();
            Ui.WhenShown<CaptureForm>(f =>
            {
                Ui.Drag(f, 10, 20, 110, 70);
                Ui.Mouse(f, "OnMouseDoubleClick", MouseButtons.Left, 50, 50, 2);
            });

            Call(e => new ScreenShotObject().capture(null, e), received);

            // The one callback argument is the base64 image: corners (10,20) and (110,70) give 100
            // by 50, encoded as JPEG.
            using (var image = Decode(received.Single().StringValue))
            {
                Assert.Equal(new Size(100, 50), image.Size);
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
            }
        }

        [Fact]
        public void CaptureScreen_PngWithThumbnailScaledToTheThreshold()
        {
            var received = new List<CfrV8Value>();
            // PNG output with a thumbnail; the threshold of 40 applies to the 100 by 50 capture
            // below.
            var options = CfrV8Value.CreateObject(new CfrV8Accessor());
            options.SetValue("format", CfrV8Value.CreateString("png"), Chromium.CfxV8PropertyAttribute.None);
            options.SetValue("thumbnailEnable", CfrV8Value.CreateBool(true), Chromium.CfxV8PropertyAttribute.None);
            options.SetValue("thumbnailThreshold", CfrV8Value.CreateInt(40), Chromium.CfxV8PropertyAttribute.None);
            Ui.WhenShown<CaptureForm>(f =>
            {
                Ui.Drag(f, 10, 20, 110, 70);
                ((Button)f.Controls.OfType<CaptureToolbar>().Single().Controls[0]).PerformClick();
            });

            // The options object comes first and the callback after it.
            Call(e => new ScreenShotObject().captureScreen(null, e), received, options);

            var result = received.Single();
            // The callback gets a single object holding result, both sizes and both base64 images.
            Assert.True(result.GetValue("result").BoolValue);
            Assert.Equal(100, result.GetValue("originWidth").IntValue);
            Assert.Equal(50, result.GetValue("originHeight").IntValue);
            // The wider side, 100, is scaled to the threshold of 40, and the height keeps the 2:1
            // ratio: 50 becomes 20.
            Assert.Equal(40, result.GetValue("thumbnailWidth").IntValue);
            Assert.Equal(20, result.GetValue("thumbnailHeight").IntValue);
            using (var origin = Decode(result.GetValue("originImage").StringValue))
            using (var thumbnail = Decode(result.GetValue("thumbnailImage").StringValue))
            {
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Png.Guid, origin.RawFormat.Guid);
                Assert.Equal(new Size(40, 20), thumbnail.Size);
            }
        }

        [Fact]
        public void Escape_GivesResultFalse_AndNoCallbackGivesTheErrorText()
        {
            var received = new List<CfrV8Value>();
            Ui.WhenShown<CaptureForm>(f => Ui.Key(f, Keys.Escape));
            Call(e => new ScreenShotObject().captureScreen(null, e), received, CfrV8Value.CreateObject(new CfrV8Accessor()));
            // Escape gives result false and no originImage value.
            Assert.False(received.Single().GetValue("result").BoolValue);
            Assert.Null(received.Single().GetValue("originImage"));

            Ui.WhenShown<CaptureForm>(f => Ui.Key(f, Keys.Escape));
            // With no callback among the arguments, capture puts a non-empty error text into
            // ReturnValue.
            var noCallback = new CfrV8HandlerExecuteEventArgs();
            new ScreenShotObject().capture(null, noCallback);
            Assert.False(string.IsNullOrEmpty(noCallback.ReturnValue.StringValue));
        }
    }

    public class CaptureFormTests
    {
        [Fact]
        public void GripAndMove_AdjustTheSelection_AndDoubleClickCapturesIt()
        {
            // shownAfterReset starts as true, so the assertion passes only if the toolbar was seen
            // hidden after the right-click.
            Rectangle? captured = null;
            bool shownAfterReset = true;
            Rectangle toolbarBounds = Rectangle.Empty;
            using (var form = new CaptureForm())
            {
                form.Captured += (s, e) => captured = e.CapturedArea;
                Ui.WhenShown<CaptureForm>(f =>
                {
                    // Right-click starts over: the first selection is dropped with the toolbar.
                    Ui.Drag(f, 5, 5, 30, 30);
                    Ui.Mouse(f, "OnMouseDown", MouseButtons.Right, 15, 15);
                    shownAfterReset = f.Controls.OfType<CaptureToolbar>().Single().Visible;

                    Ui.Drag(f, 100, 100, 200, 150);
                    var toolbar = f.Controls.OfType<CaptureToolbar>().Single();
                    // Bounds are read right after the (100,100) to (200,150) selection; a hidden
                    // toolbar leaves Empty, which fails the position check below.
                    toolbarBounds = toolbar.Visible ? toolbar.Bounds : Rectangle.Empty;
                    // The right-down grip keeps the left-up corner where it was.
                    Ui.Drag(f, 200, 150, 250, 180);
                    // Dragging inside moves the whole area.
                    Ui.Drag(f, 150, 130, 160, 140);
                    Ui.Mouse(f, "OnMouseDoubleClick", MouseButtons.Left, 150, 130, 2);
                });

                // ShowDialog returns once the double-click closes the form, with OK.
                Assert.Equal(DialogResult.OK, form.ShowDialog());
                Assert.False(shownAfterReset);
                // The toolbar sits 5 pixels under the selection, its right edge 5 pixels inside.
                Assert.Equal(new Point(200 - toolbarBounds.Width - 5, 155), toolbarBounds.Location);
                // Selection (100,100)-(200,150) is 100 by 50; the grip drag by (+50,+30) makes it
                // 150 by 80 at (100,100); the inside drag by (+10,+10) moves it to (110,110).
                Assert.Equal(new Rectangle(110, 110, 150, 80), captured);
                // The bitmap has the size of the captured area.
                Assert.Equal(new Size(150, 80), form.GetCapturedBitmap().Size);
            }
        }

        [Fact]
        public void ToolbarCancel_ClosesWithCancelAndNoBitmap()
        {
            using (var form = new CaptureForm())
            {
                Ui.WhenShown<CaptureForm>(f =>
                {
                    Ui.Drag(f, 100, 100, 200, 150);
                    ((Button)f.Controls.OfType<CaptureToolbar>().Single().Controls[1]).PerformClick();
                });

                // The second toolbar button cancels: ShowDialog gives Cancel, and
                // GetCapturedBitmap returns null.
                Assert.Equal(DialogResult.Cancel, form.ShowDialog());
                Assert.Null(form.GetCapturedBitmap());
            }
        }
    }
}
