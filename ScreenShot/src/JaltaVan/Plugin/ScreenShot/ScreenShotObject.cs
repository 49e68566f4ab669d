/*
 * Exposes two screen-capture functions to page scripts through the Chromium bridge. Each opens a
 * modal CaptureForm and, if the user confirms, encodes its bitmap. The result goes to the first
 * function found among the script's arguments instead of being returned. capture sends a base64
 * JPEG at quality 50, or null when the dialog is not confirmed. captureScreen reads options from
 * an object in its first argument and builds a result object holding the original image and,
 * optionally, a downscaled thumbnail. Encoding goes through EncodeImage or GetEncoder, and an
 * exception's message is returned to the script as a string.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote;
using Chromium.Remote.Event;
using ScreenShot;

namespace JaltaVan.Plugin.ScreenShot
{
    [JSObject("ScreenShot")]
    public class ScreenShotObject
    {
        /// <summary>
        /// Takes no options; the script's callback receives either the base64 string or a null
        /// value.
        /// </summary>
        [JSFunction("capture")]
        public void capture(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Stays null unless the dialog returns OK, so cancelling still invokes the
                // callback, with null.
                string captureData = null;

                using (var captureForm = new CaptureForm())
                {
                    if (captureForm.ShowDialog() == DialogResult.OK)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            var encoderParameters = new EncoderParameters(1);
                            // Quality 50 is fixed here and matches the default that EncodeImage
                            // uses when no parameter parses.
                            encoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, 50L);

                            captureForm.GetCapturedBitmap().Save(ms, GetEncoder(ImageFormat.Jpeg), encoderParameters);
                            captureData = Convert.ToBase64String(ms.ToArray());
                        }
                    }
                }

                // The callback is the first function-typed argument in any position, and the data
                // is delivered through it rather than as the return value.
                e.Arguments.FirstOrDefault(p => p.IsFunction).ExecuteFunction(null, new CfrV8Value[] { (CfrV8Value) captureData });
            }
            catch (Exception ex)
            {
                // When a failure happens before the callback runs, the message becomes the
                // synchronous return value and the callback is skipped.
                e.SetReturnValue((CfrV8Value) ex.Message);
            }
        }

        [JSFunction("captureScreen")]
        public void captureScreen(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                CfrV8Value result = CfrV8Value.CreateObject(new CfrV8Accessor());

                // The first argument is read as an options object; missing keys fall back to null,
                // false or 0 through the null-conditional reads.
                var captureInput = e.Arguments[0];
                string format = captureInput.GetValue("format")?.StringValue;
                string formatParameters = captureInput.GetValue("formatParameters")?.StringValue;

                // A thumbnail is made only when it is enabled and the threshold is positive, so
                // the default of 0 turns it off.
                bool thumbnailEnable = captureInput.GetValue("thumbnailEnable")?.BoolValue ?? false;
                int thumbnailThreshold = captureInput.GetValue("thumbnailThreshold")?.IntValue ?? 0;

                using (var captureForm = new CaptureForm())
                {
                    if (captureForm.ShowDialog() == DialogResult.OK)
                    {
                        // Every property set on the result is read-only on the script side.
                        result.SetValue("result", CfrV8Value.CreateBool(true), CfxV8PropertyAttribute.ReadOnly);

                        var img = captureForm.GetCapturedBitmap();
                        var imgData = Convert.ToBase64String(EncodeImage(img, format, formatParameters));

                        result.SetValue("originImage", CfrV8Value.CreateString(imgData), CfxV8PropertyAttribute.ReadOnly);
                        result.SetValue("originWidth", CfrV8Value.CreateInt(img.Width), CfxV8PropertyAttribute.ReadOnly);
                        result.SetValue("originHeight", CfrV8Value.CreateInt(img.Height), CfxV8PropertyAttribute.ReadOnly);

                        if (thumbnailEnable && thumbnailThreshold > 0)
                        {
                            // An image whose longer side already fits, such as 150x100 at
                            // threshold 200, reuses the origin values instead of encoding a second
                            // copy.
                            if (Math.Max(img.Width, img.Height) <= thumbnailThreshold)
                            {
                                result.SetValue("thumbnailImage", result.GetValue("originImage"), CfxV8PropertyAttribute.ReadOnly);
                                result.SetValue("thumbnailWidth", result.GetValue("originWidth"), CfxV8PropertyAttribute.ReadOnly);
                                result.SetValue("thumbnailHeight", result.GetValue("originHeight"), CfxV8PropertyAttribute.ReadOnly);
                            }
                            else
                            {
                                int thumbnailWidth;
                                int thumbnailHeight;
                                // Scales the longer side down to the threshold and keeps the
                                // aspect ratio, truncating the other side to no less than 1 pixel:
                                // 1920x1080 at threshold 200 gives 200x112. A square image takes
                                // the height branch.
                                if (img.Width > img.Height)
                                {
                                    thumbnailWidth = thumbnailThreshold;
                                    thumbnailHeight = Math.Max(1, (int) (img.Height / ((float) img.Width / thumbnailThreshold)));
                                }
                                else
                                {
                                    thumbnailHeight = thumbnailThreshold;
                                    thumbnailWidth = Math.Max(1, (int) (img.Width / ((float) img.Height / thumbnailThreshold)));
                                }

                                // DrawImage stretches the whole capture onto the smaller bitmap,
                                // which is then encoded with the same format options as the
                                // original.
                                using (Image thumbnailImg = new Bitmap(thumbnailWidth, thumbnailHeight))
                                using (Graphics graphics = Graphics.FromImage(thumbnailImg))
                                {
                                    graphics.DrawImage(img, 0, 0, thumbnailWidth, thumbnailHeight);
                                    var thumbnailImgData = Convert.ToBase64String(EncodeImage(thumbnailImg, format, formatParameters));

                                    result.SetValue("thumbnailImage", CfrV8Value.CreateString(thumbnailImgData), CfxV8PropertyAttribute.ReadOnly);
                                    result.SetValue("thumbnailWidth", CfrV8Value.CreateInt(thumbnailWidth), CfxV8PropertyAttribute.ReadOnly);
                                    result.SetValue("thumbnailHeight", CfrV8Value.CreateInt(thumbnailHeight), CfxV8PropertyAttribute.ReadOnly);
                                }
                            }
                        }
                    }
                    else
                    {
                        // On cancel only result=false is set, and no image or size keys exist.
                        result.SetValue("result", CfrV8Value.CreateBool(false), CfxV8PropertyAttribute.ReadOnly);
                    }
                }

                // The callback receives the result object whether the dialog was confirmed or
                // cancelled.
                e.Arguments.FirstOrDefault(p => p.IsFunction).ExecuteFunction(null, new CfrV8Value[] { result });
            }
            catch (Exception ex)
            {
                e.SetReturnValue((CfrV8Value) ex.Message);
            }
        }


        /// <summary>
        /// Encodes as JPEG only when format starts with "jpg" in any case, so "jpeg" falls through
        /// to PNG. The quality is formatParameters when it parses as a long and 50 otherwise. Any
        /// other format, or a null one, yields PNG, and formatParameters is then ignored.
        /// </summary>
        public static byte[] EncodeImage(Image image, string format, string formatParameters)
        {
            byte[] data;
            if (format != null && format.StartsWith("jpg", StringComparison.OrdinalIgnoreCase)) {
                long quality = 50L;
                // The parsed number is passed unclamped as the Quality encoder parameter, so "80"
                // gives quality 80.
                if (formatParameters != null && long.TryParse(formatParameters, out long fp)) {
                    quality = fp;
                }

                using (var ms = new MemoryStream())
                {
                    var encoderParameters = new EncoderParameters(1);
                    encoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);

                    image.Save(ms, GetEncoder(ImageFormat.Jpeg), encoderParameters);
                    data = ms.ToArray();
                }
            }
            else {
                using (var ms = new MemoryStream()) {
                    image.Save(ms, ImageFormat.Png);
                    data = ms.ToArray();
                }
            }
            return data;
        }
        

        /// <summary>
        /// Returns the first listed codec whose format GUID equals the requested format's GUID, or
        /// null when none matches.
        /// </summary>
        public static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            var codecs = ImageCodecInfo.GetImageDecoders();
            foreach (var codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

    }
}
