// Stand-in for the third-party WinForms control suite the 003 forms use (its element model, themes and message box):
// thin classes over System.Windows.Forms, called members only.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public enum ElementVisibility { Visible, Hidden, Collapsed }

    public enum RadAutoSizeMode { Auto, FitToAvailableSize, WrapAroundChildren }

    public enum RadMessageIcon { None, Info, Question, Exclamation, Error }

    public enum ProgressOrientation { Left, Top, Right, Bottom }

    public enum DisplayStyle { None, Text, Image, ImageAndText }

    /// <summary>Only remembers the theme name: the stand-in draws with the plain system look.</summary>
    public static class ThemeResolutionService
    {
        public static string ApplicationThemeName { get; set; }
    }

    /// <summary>A message box with the suite's icon names, shown by the system message box.</summary>
    public static class RadMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, ToIcon(icon));
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, ToIcon(icon));
        }

        private static MessageBoxIcon ToIcon(RadMessageIcon icon)
        {
            switch (icon)
            {
                case RadMessageIcon.Info: return MessageBoxIcon.Information;
                case RadMessageIcon.Question: return MessageBoxIcon.Question;
                case RadMessageIcon.Exclamation: return MessageBoxIcon.Warning;
                case RadMessageIcon.Error: return MessageBoxIcon.Error;
                default: return MessageBoxIcon.None;
            }
        }
    }

    /// <summary>
    /// An element of a control. Elements that show something carry a WinForms control (Host); visibility, text and
    /// enabled state go to that control.
    /// </summary>
    public class RadElement
    {
        private ElementVisibility _visibility;
        private string _text;

        public RadElement() : this(null) { }

        protected RadElement(Control host)
        {
            Host = host;
        }

        internal Control Host { get; }
        internal Collection<RadElement> Children { get; } = new Collection<RadElement>();
        internal event Action VisibilityChanged;

        public RadElement GetChildAt(int index) => Children[index];

        public string Name { get; set; }
        public Size MaxSize { get; set; }
        public RadAutoSizeMode AutoSizeMode { get; set; }
        public bool ApplyShapeToControl { get; set; }
        public bool StretchHorizontally { get; set; }

        public ElementVisibility Visibility
        {
            get => _visibility;
            set
            {
                _visibility = value;
                if (Host != null) Host.Visible = value == ElementVisibility.Visible;
                VisibilityChanged?.Invoke();
            }
        }

        public virtual string Text
        {
            get => Host != null ? Host.Text : _text;
            set { if (Host != null) Host.Text = value; else _text = value; }
        }
    }

    /// <summary>An element the user can act on: click and enabled state of its control.</summary>
    public class RadItem : RadElement
    {
        public RadItem() : this(new Panel()) { }

        protected RadItem(Control host) : base(host)
        {
            host.Click += (s, e) => Click?.Invoke(this, e);
        }

        public event EventHandler Click;

        public bool Enabled
        {
            get => Host.Enabled;
            set => Host.Enabled = value;
        }

        public bool AutoSize
        {
            get => Host.AutoSize;
            set => Host.AutoSize = value;
        }

        public Rectangle Bounds
        {
            get => Host.Bounds;
            set => Host.Size = value.Size;
        }
    }

    /// <summary>Items of a container; the container puts each added item's control in place.</summary>
    public class RadItemCollection : Collection<RadItem>
    {
        private readonly Action<RadItem> _added;

        internal RadItemCollection(Action<RadItem> added)
        {
            _added = added;
        }

        public void AddRange(params RadItem[] items)
        {
            foreach (var item in items) Add(item);
        }

        protected override void InsertItem(int index, RadItem item)
        {
            base.InsertItem(index, item);
            _added(item);
        }
    }
}

namespace Telerik.WinControls.Enumerations
{
    public enum WaitingBarStyles { Indeterminate, Throbber, Dash, LineRing, SegmentedRing, DotsLine }
}

namespace Telerik.WinControls.Themes
{
    /// <summary>A theme component: the stand-in has no themes, it only names the one in use.</summary>
    public class Office2010BlueTheme : Component
    {
    }
}
