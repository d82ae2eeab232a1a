// Stand-in for the third-party WinForms control suite the 003 forms use (forms, label, button, text box, panel,
// status strip): thin classes over System.Windows.Forms, called members only.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    /// <summary>Base of the controls: a WinForms control with a root element.</summary>
    public class RadControl : Control, ISupportInitialize
    {
        public RadElement RootElement { get; } = new RadElement();

        public RadElement GetChildAt(int index) => RootElement.GetChildAt(index);

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class RadForm : Form, ISupportInitialize
    {
        public RadElement RootElement { get; } = new RadElement();

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class RadRibbonForm : RadForm
    {
    }

    /// <summary>A form without the system frame.</summary>
    public class ShapedForm : Form
    {
        public ShapedForm()
        {
            FormBorderStyle = FormBorderStyle.None;
        }
    }

    /// <summary>A label; text in the suite's html-like markup is shown as plain lines.</summary>
    public class RadLabel : RadControl
    {
        private string _text = string.Empty;

        public RadLabel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public bool BorderVisible { get; set; }

        public override string Text
        {
            get => _text;
            set
            {
                _text = value;
                base.Text = value == null || !value.StartsWith("<html>") ? value
                    : WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(value, "<br/?>|</p>|<li>", "\n"), "<[^>]*>", string.Empty)).Trim('\n');
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, base.Text, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
            base.OnPaint(e);
        }
    }

    /// <summary>A push button (a WinForms Button inside).</summary>
    public class RadButton : RadControl, IButtonControl
    {
        private readonly Button _button = new Button { Dock = DockStyle.Fill, TextImageRelation = TextImageRelation.ImageBeforeText };

        public RadButton()
        {
            Controls.Add(_button);
            _button.Click += (s, e) => OnClick(e);
        }

        public Image Image
        {
            get => _button.Image;
            set => _button.Image = value;
        }

        public DisplayStyle DisplayStyle
        {
            set => _button.TextImageRelation = value == DisplayStyle.Image ? TextImageRelation.Overlay : TextImageRelation.ImageBeforeText;
        }

        public DialogResult DialogResult { get; set; }

        public override string Text
        {
            get => _button.Text;
            set => _button.Text = value;
        }

        public void NotifyDefault(bool value) { }

        public void PerformClick() => OnClick(EventArgs.Empty);

        protected override void OnClick(EventArgs e)
        {
            // As a WinForms button does: a button with a DialogResult sets it on its form, which closes a modal form.
            var form = FindForm();
            if (form != null && DialogResult != DialogResult.None) form.DialogResult = DialogResult;
            base.OnClick(e);
        }
    }

    /// <summary>A single-line text box (a WinForms TextBox inside).</summary>
    public class RadTextBox : RadControl
    {
        private readonly TextBox _textBox = new TextBox { Dock = DockStyle.Fill };

        public RadTextBox()
        {
            Controls.Add(_textBox);
            _textBox.TextChanged += (s, e) => OnTextChanged(e);
        }

        public override string Text
        {
            get => _textBox.Text;
            set => _textBox.Text = value;
        }

        public char PasswordChar
        {
            get => _textBox.PasswordChar;
            set => _textBox.PasswordChar = value;
        }

        public int SelectionLength
        {
            get => _textBox.SelectionLength;
            set => _textBox.SelectionLength = value;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            _textBox.Focus();
        }
    }

    /// <summary>A panel whose border is an element that can be collapsed.</summary>
    public class RadPanel : Panel
    {
        public RadPanel()
        {
            BorderStyle = BorderStyle.FixedSingle;
            PanelElement.PanelBorder.VisibilityChanged += () =>
                BorderStyle = PanelElement.PanelBorder.Visibility == ElementVisibility.Visible ? BorderStyle.FixedSingle : BorderStyle.None;
        }

        public RadPanelElement PanelElement { get; } = new RadPanelElement();
    }

    public class RadPanelElement : RadElement
    {
        public RadElement PanelBorder { get; } = new RadElement();
    }

    /// <summary>A status bar at the bottom of its form; items line up from the left, a spring item fills the rest.</summary>
    public class RadStatusStrip : RadControl
    {
        public RadStatusStrip()
        {
            Dock = DockStyle.Bottom;
            Items = new RadItemCollection(item =>
            {
                item.Host.Dock = DockStyle.Left;
                Controls.Add(item.Host);
            });
        }

        public RadItemCollection Items { get; }

        public bool SizingGrip { get; set; }

        public void SetSpring(RadItem item, bool spring)
        {
            item.Host.Dock = spring ? DockStyle.Fill : DockStyle.Left;
        }
    }
}
