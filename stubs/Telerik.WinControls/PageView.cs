// Stand-in for the third-party WinForms control suite the 003 forms use (page view with closable pages): a WinForms
// TabControl whose pages can be hidden and shown again; called members only.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// Pages added as controls join Pages; a page whose Item is collapsed leaves the tab strip and comes back at its
    /// place when made visible. Closing a page (the strip's close item) removes it through Pages, which first raises
    /// PageRemoving.
    /// </summary>
    public class RadPageView : TabControl, ISupportInitialize
    {
        private readonly RadPageViewStripElement _strip;

        public RadPageView()
        {
            Pages = new RadPageViewPageCollection(this);
            _strip = new RadPageViewStripElement(this);
        }

        public RadPageViewPageCollection Pages { get; }

        public event EventHandler<RadPageViewCancelEventArgs> PageRemoving;

        public RadPageViewPage SelectedPage
        {
            get => SelectedTab as RadPageViewPage;
            set { if (TabPages.Contains(value)) SelectedTab = value; }
        }

        public RadElement GetChildAt(int index) => index == 0 ? _strip : throw new ArgumentOutOfRangeException(nameof(index));

        public void BeginInit() { }

        public void EndInit() { }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is RadPageViewPage page && !Pages.Contains(page)) Pages.Add(page);
        }

        internal bool OnPageRemoving(RadPageViewPage page)
        {
            var args = new RadPageViewCancelEventArgs(page);
            PageRemoving?.Invoke(this, args);
            return !args.Cancel;
        }

        internal void ShowTab(RadPageViewPage page, bool visible)
        {
            if (!visible) TabPages.Remove(page);
            else if (!TabPages.Contains(page)) TabPages.Insert(Pages.TakeWhile(p => p != page).Count(p => TabPages.Contains(p)), page);
        }
    }

    public class RadPageViewPageCollection : Collection<RadPageViewPage>
    {
        private readonly RadPageView _owner;

        internal RadPageViewPageCollection(RadPageView owner)
        {
            _owner = owner;
        }

        public RadPageViewPage this[string name] => this.FirstOrDefault(p => p.Name == name);

        protected override void InsertItem(int index, RadPageViewPage item)
        {
            base.InsertItem(index, item);
            item.Owner = _owner;
        }

        protected override void RemoveItem(int index)
        {
            var page = this[index];
            if (!_owner.OnPageRemoving(page)) return;
            _owner.ShowTab(page, false);
            base.RemoveItem(index);
        }
    }

    public class RadPageViewPage : TabPage
    {
        public RadPageViewPage()
        {
            Item = new RadPageViewItem(this);
        }

        internal RadPageView Owner { get; set; }

        public RadPageViewItem Item { get; }

        public SizeF ItemSize { get; set; }
    }

    /// <summary>The page's tab in the strip.</summary>
    public class RadPageViewItem : RadElement
    {
        internal RadPageViewItem(RadPageViewPage page)
        {
            VisibilityChanged += () => page.Owner?.ShowTab(page, Visibility == ElementVisibility.Visible);
        }
    }

    /// <summary>The tab strip: with the close item on, the tabs' context menu closes the selected page.</summary>
    public class RadPageViewStripElement : RadElement
    {
        private readonly RadPageView _owner;
        private readonly ContextMenuStrip _menu = new ContextMenuStrip();

        internal RadPageViewStripElement(RadPageView owner)
        {
            _owner = owner;
            _menu.Items.Add("Sluiten", null, (s, e) => { if (owner.SelectedPage != null) owner.Pages.Remove(owner.SelectedPage); });
        }

        public bool ShowItemPinButton { get; set; }

        public bool ShowItemCloseButton
        {
            get => _owner.ContextMenuStrip == _menu;
            set => _owner.ContextMenuStrip = value ? _menu : null;
        }
    }

    public class RadPageViewCancelEventArgs : CancelEventArgs
    {
        public RadPageViewCancelEventArgs(RadPageViewPage page)
        {
            Page = page;
        }

        public RadPageViewPage Page { get; }
    }
}
