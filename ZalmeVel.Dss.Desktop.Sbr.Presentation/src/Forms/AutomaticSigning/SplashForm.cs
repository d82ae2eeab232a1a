/*
 * Shows a fixed-size splash image on its own STA thread and closes it from another. ShowAsync
 * starts that thread, which creates a fresh form, runs its message loop and signals a shared event
 * once shown; HideAsync waits on that event before closing, so ShowAsync must come first.
 */
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning
{
    public class SplashForm : ShapedForm, ISplashForm
    {
        /// <summary>
        /// Form created by the splash thread and shared across instances; the instance ShowAsync is
        /// called on is never itself shown.
        /// </summary>
        private static SplashForm splashForm;

        /// <summary>
        /// Set once the splash has been shown, so HideAsync can close it from then on.
        /// </summary>
        private static readonly ManualResetEventSlim splashReady = new ManualResetEventSlim(false);

        public SplashForm()
        {
            Width = 662;
            Height = 253;

            var splashImage = new PictureBox
            {
                Image = Properties.Resources.Splash,
                SizeMode = PictureBoxSizeMode.StretchImage,
                Dock = DockStyle.Fill
            };

            Controls.Add(splashImage);

            StartPosition = FormStartPosition.CenterScreen;
            WindowsManager.Setup(this);
        }

        public void ShowAsync()
        {
            var thread = new Thread(() =>
            {
                splashForm = new SplashForm();
                splashForm.Shown += (sender, e) => splashReady.Set();
                Application.Run(splashForm);
            });

            // WinForms windows need a single-threaded apartment thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public void HideAsync()
        {
            // Waits until the splash thread has shown the window before closing it.
            Task.Run(() =>
            {
                splashReady.Wait();
                if (splashForm != null)
                {
                    // The form belongs to the splash thread, so Close is marshalled there; closing
                    // it ends Application.Run and lets that thread exit.
                    splashForm.Invoke(new Action(splashForm.Close));
                    splashForm.Dispose();
                    splashForm = null;
                }
            });
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            ClientSize = new Size(662, 253);
            MaximumSize = new Size(662, 253);
            MinimumSize = new Size(662, 253);
            Name = "SplashForm";
            ResumeLayout(false);
        }
    }
}
