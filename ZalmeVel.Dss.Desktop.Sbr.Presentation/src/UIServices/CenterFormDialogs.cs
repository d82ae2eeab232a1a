using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.UIServices
{
    /// <summary>
    /// While in scope (using), a dialog opened over the owner (e.g. a message box) is centred on the owner instead of
    /// the screen. Dialogs that are not WinForms forms of this process are left where the system puts them.
    /// </summary>
    public sealed class CenterFormDialogs : IDisposable
    {
        private readonly Form _owner;
        private readonly HashSet<Form> _formsBefore;
        private bool _disposed;

        public CenterFormDialogs(Form owner)
        {
            _owner = owner;
            _formsBefore = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            // Runs once the dialog's message loop pumps, when the dialog exists.
            owner.BeginInvoke(new Action(Center));
        }

        private void Center()
        {
            if (_disposed)
            {
                return;
            }
            foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => !_formsBefore.Contains(f)).ToList())
            {
                dialog.Location = new Point(_owner.Left + (_owner.Width - dialog.Width) / 2, _owner.Top + (_owner.Height - dialog.Height) / 2);
            }
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }
}
