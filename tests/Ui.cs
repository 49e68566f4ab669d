/*
 * Helps tests drive dialogs: a polling timer finds the first visible form of type T and runs an
 * action on it, and input is simulated by calling Control's protected On* handlers through
 * reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JaltaVan.Tests
{
    /// <summary>
    /// Drives a modal dialog the way a user would: once a form of type T is shown, the action runs
    /// on the UI thread, through the form's own input handlers.
    /// </summary>
    internal static class Ui
    {
        public static void WhenShown<T>(Action<T> drive) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread's message loop, so it keeps firing
            // inside a modal ShowDialog; call this before showing the dialog.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                // Stopping first keeps the action to one run, even if it opens another dialog.
                timer.Stop();
                timer.Dispose();
                drive(form);
            };
            timer.Start();
        }

        public static void Mouse(Control control, string handler, MouseButtons button, int x, int y, int clicks = 1)
        {
            Invoke(control, handler, new MouseEventArgs(button, clicks, x, y, 0));
        }

        public static void Drag(Control control, int x1, int y1, int x2, int y2)
        {
            Mouse(control, "OnMouseDown", MouseButtons.Left, x1, y1);
            // Only one move is sent, straight to the end point.
            Mouse(control, "OnMouseMove", MouseButtons.Left, x2, y2);
            Mouse(control, "OnMouseUp", MouseButtons.Left, x2, y2);
        }

        public static void Key(Control control, Keys key)
        {
            Invoke(control, "OnKeyDown", new KeyEventArgs(key));
        }

        private static void Invoke(Control control, string handler, EventArgs args)
        {
            // The method is looked up on Control, but invoking it still dispatches to any override
            // in the actual control's class.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { args.GetType() }, null)
                .Invoke(control, new object[] { args });
        }
    }
}
