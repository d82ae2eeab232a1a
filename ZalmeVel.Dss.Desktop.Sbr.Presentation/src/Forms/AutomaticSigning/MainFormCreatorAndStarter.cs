using System.Windows.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning.Interfaces;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning
{
    public class MainFormCreatorAndStarter : IMainFormCreatorAndStarter
    {
        public void CreateAndStart(IAutomaticSigningState state, ISigningUIController controller, ref IMainForm mainForm)
        {
            // The form is never shown: it only owns the UI thread that the steps invoke on.
            var form = new MainForm { HeadLess = true };
            mainForm = form;
            var loop = new ApplicationContext();
            // The loop ends with the form. As the loop's MainForm, the form takes the quit message to this
            // thread (Mono posts it to another thread's window when a loop has no MainForm).
            form.FormClosed += (s, e) =>
            {
                loop.MainForm = form;
                loop.ExitThread();
            };
            // Reading Handle creates the window, so Invoke works from here on.
            var handle = form.Handle;
            controller.StepDone();
            Application.Run(loop);
        }
    }
}
