// Stand-in for the third-party WinForms control suite the 003 forms use (waiting bar control and element): a WinForms
// marquee ProgressBar with a status text; called members only.
using System.Collections.Generic;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;

namespace Telerik.WinControls.UI
{
    /// <summary>A waiting indicator: a progress bar that runs while waiting, with the text beside it.</summary>
    public class RadWaitingBarElement : RadItem
    {
        private readonly ProgressBar _bar = new ProgressBar { Dock = DockStyle.Left, Width = 100 };
        private readonly Label _label = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };

        public RadWaitingBarElement()
        {
            Host.Controls.Add(_label);
            Host.Controls.Add(_bar);
            ContentElement.Children.Add(SeparatorElement);
            Children.Add(ContentElement);
        }

        internal WaitingBarContentElement ContentElement { get; } = new WaitingBarContentElement();
        public WaitingBarSeparatorElement SeparatorElement { get; } = new WaitingBarSeparatorElement();
        internal List<WaitingBarIndicatorElement> WaitingIndicators { get; } = new List<WaitingBarIndicatorElement>();

        internal WaitingBarStyles WaitingStyle
        {
            get => ContentElement.WaitingStyle;
            set => ContentElement.WaitingStyle = value;
        }

        public override string Text
        {
            get => _label.Text;
            set => _label.Text = value;
        }

        public void StartWaiting()
        {
            _bar.Style = ProgressBarStyle.Marquee;
            _bar.MarqueeAnimationSpeed = 50;
        }

        public void StopWaiting()
        {
            _bar.Style = ProgressBarStyle.Blocks;
            _bar.Value = 0;
        }
    }

    public class WaitingBarContentElement : RadElement
    {
        public WaitingBarStyles WaitingStyle { get; set; }
    }

    public class WaitingBarSeparatorElement : RadElement
    {
        public ProgressOrientation ProgressOrientation { get; set; }
    }

    public class WaitingBarIndicatorElement : RadElement
    {
    }

    /// <summary>A waiting bar control showing one waiting element.</summary>
    public class RadWaitingBar : RadControl
    {
        public RadWaitingBar()
        {
            WaitingBarElement.Host.Dock = DockStyle.Fill;
            Controls.Add(WaitingBarElement.Host);
            RootElement.Children.Add(WaitingBarElement);
        }

        public RadWaitingBarElement WaitingBarElement { get; } = new RadWaitingBarElement();

        public List<WaitingBarIndicatorElement> WaitingIndicators => WaitingBarElement.WaitingIndicators;

        /// <summary>
        /// Only stored in this stub: the bar runs as the same marquee for every style, while the
        /// suite's waiting bar draws each style (throbber, dashes, rings and so on) with its own
        /// animation.
        /// </summary>
        public WaitingBarStyles WaitingStyle
        {
            get => WaitingBarElement.WaitingStyle;
            set => WaitingBarElement.WaitingStyle = value;
        }

        public void StartWaiting() => WaitingBarElement.StartWaiting();
    }
}
