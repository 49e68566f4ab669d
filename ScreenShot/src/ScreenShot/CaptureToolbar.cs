using System;
using System.Drawing;
using System.Windows.Forms;

namespace ScreenShot
{
    /// <summary>
    /// キャプチャーコマンドID
    /// </summary>
    public enum CaptureCommandId
    {
        Ok = 0,
        Cancel = 1,
    }

    /// <summary>
    /// Small toolbar placed under the selection; each button raises CaptureCommand with its id.
    /// </summary>
    public class CaptureToolbar : UserControl
    {
        /// <summary>
        /// Occurs when a toolbar button is clicked
        /// </summary>
        public event EventHandler<CaptureCommandEventArgs> CaptureCommand;

        private Button _okButton;
        private Button _cancelButton;

        public CaptureToolbar()
        {
            _okButton = new Button { Text = "OK", Location = new Point(2, 2), Size = new Size(56, 24) };
            _okButton.Click += (s, e) => OnCaptureCommand(new CaptureCommandEventArgs(CaptureCommandId.Ok));
            _cancelButton = new Button { Text = "Cancel", Location = new Point(62, 2), Size = new Size(56, 24) };
            _cancelButton.Click += (s, e) => OnCaptureCommand(new CaptureCommandEventArgs(CaptureCommandId.Cancel));
            Controls.Add(_okButton);
            Controls.Add(_cancelButton);
            BackColor = Color.White;
            Size = new Size(120, 28);
        }

        protected virtual void OnCaptureCommand(CaptureCommandEventArgs args)
        {
            CaptureCommand?.Invoke(this, args);
        }
    }
}
