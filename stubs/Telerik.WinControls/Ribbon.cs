// Stand-in for the third-party WinForms control suite the 003 forms use (ribbon bar, tabs, groups, button elements):
// the ribbon is a WinForms TabControl whose pages hold group boxes of buttons; called members only.
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    /// <summary>A ribbon bar at the top of its form: one tab page per command tab, and a help button at the right.</summary>
    public class RadRibbonBar : RadControl
    {
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };

        public RadRibbonBar()
        {
            Dock = DockStyle.Top;
            HelpButton.Host.Dock = DockStyle.Right;
            HelpButton.Host.Width = 24;
            Controls.Add(_tabs);
            Controls.Add(HelpButton.Host);
            RibbonBarElement = new RadRibbonBarElement(HelpButton);
            RootElement.Children.Add(RibbonBarElement);
            CommandTabs = new RadItemCollection(item => _tabs.TabPages.Add((TabPage)item.Host));
        }

        public RadItemCollection CommandTabs { get; }
        public RadRibbonBarElement RibbonBarElement { get; }
        public RadImageButtonElement HelpButton { get; } = new RadImageButtonElement { Text = "?" };
        public RadButtonElement ExitButton { get; } = new RadButtonElement();
        public RadButtonElement OptionsButton { get; } = new RadButtonElement();

        public bool ShowHelpButton
        {
            get => HelpButton.Visibility == ElementVisibility.Visible;
            set => HelpButton.Visibility = value ? ElementVisibility.Visible : ElementVisibility.Collapsed;
        }
    }

    /// <summary>
    /// The ribbon's main element. Its children follow the suite's order as far as the designer reaches into them:
    /// the application button first, the caption's system buttons seventh, with the help button second among them.
    /// </summary>
    public class RadRibbonBarElement : RadElement
    {
        internal RadRibbonBarElement(RadImageButtonElement helpButton)
        {
            Children.Add(ApplicationButtonElement);
            for (int i = 1; i < 6; i++) Children.Add(new RadElement());
            var systemButtons = new RadElement();
            systemButtons.Children.Add(new RadElement());
            systemButtons.Children.Add(helpButton);
            Children.Add(systemButtons);
        }

        public RadElement ApplicationButtonElement { get; } = new RadElement();
    }

    public class RibbonTab : RadItem
    {
        private readonly FlowLayoutPanel _groups = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };

        public RibbonTab() : base(new TabPage())
        {
            Host.Controls.Add(_groups);
            Items = new RadItemCollection(item => _groups.Controls.Add(item.Host));
        }

        public RadItemCollection Items { get; }

        public bool IsSelected
        {
            get => Host.Parent is TabControl tabs && tabs.SelectedTab == Host;
            set { if (value && Host.Parent is TabControl tabs) tabs.SelectedTab = (TabPage)Host; }
        }
    }

    public class RadRibbonBarGroup : RadItem
    {
        private readonly FlowLayoutPanel _items = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };

        public RadRibbonBarGroup() : base(new GroupBox { Height = 110 })
        {
            Host.Controls.Add(_items);
            Items = new RadItemCollection(item => _items.Controls.Add(item.Host));
            // The buttons get their size after they are added, so the group takes its width when laid out.
            _items.Layout += (s, e) => Host.Width = _items.Controls.Cast<Control>().Sum(c => c.Width + c.Margin.Horizontal) + Host.Padding.Horizontal + 12;
        }

        public RadItemCollection Items { get; }
    }

    /// <summary>A button element (a WinForms Button).</summary>
    public class RadButtonElement : RadItem
    {
        public RadButtonElement() : base(new Button())
        {
        }

        private Button Button => (Button)Host;

        public Image Image
        {
            get => Button.Image;
            set => Button.Image = value;
        }

        public ContentAlignment ImageAlignment
        {
            get => Button.ImageAlign;
            set => Button.ImageAlign = value;
        }

        public ContentAlignment TextAlignment
        {
            get => Button.TextAlign;
            set => Button.TextAlign = value;
        }

        public TextImageRelation TextImageRelation
        {
            get => Button.TextImageRelation;
            set => Button.TextImageRelation = value;
        }
    }

    public class RadImageButtonElement : RadButtonElement
    {
    }
}
