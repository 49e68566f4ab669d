using System;
using System.Windows.Forms;
using AxCommonLiveDetectLib;

namespace LiveDetect
{
    /// <summary>
    /// Hosts the live-detect control the way an application does: start the video and the
    /// detection, and fetch the gathered images when the control reports its status.
    /// </summary>
    internal class LiveDetectForm : Form
    {
        private readonly AxCommonLiveDetect liveDetect;

        public LiveDetectForm()
        {
            Text = "Live detect";
            liveDetect = new AxCommonLiveDetect { Dock = DockStyle.Fill };
            liveDetect.LiveDetectStatusEvent += OnLiveDetectStatus;
            Controls.Add(liveDetect);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Console.WriteLine("StartVedio: " + liveDetect.StartVedio());
            Console.WriteLine("StartLiveDetection: " + liveDetect.StartLiveDetection());
        }

        private void OnLiveDetectStatus(object sender, _DCommonLiveDetectEvents_LiveDetectStatusEventEvent e)
        {
            Console.WriteLine("gathered images: " + e.nGatherImgs);
            for (ushort i = 0; i < e.nGatherImgs; i++)
            {
                Console.WriteLine("image " + i + ": " + liveDetect.GetQualifiedImageByIndex(i));
            }
        }

        [STAThread]
        private static int Main()
        {
            // What the control throws while its window is created comes here.
            Application.ThreadException += (s, e) =>
            {
                Console.WriteLine(e.Exception.GetType().FullName + ": " + e.Exception.Message);
                Environment.Exit(1);
            };
            Application.Run(new LiveDetectForm());
            return 0;
        }
    }
}
