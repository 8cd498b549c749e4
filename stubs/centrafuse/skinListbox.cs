// Stand-in for the host SDK's skinned list (centrafuse.Plugins.CFControls): a WinForms ListBox
// that draws each item's image and text and pages by whole pages.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace centrafuse.Plugins.CFControls
{
    public class skinListboxItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public int ImageIndex { get; set; }
        public bool IsDir { get; set; }

        /// <summary>
        /// True where ImageIndex points into the list's FBListImages rather than ListImages.
        /// </summary>
        public bool IsDrive { get; set; }

        public skinListboxItem(string text, string value) : this(text, value, 0, false) { }

        public skinListboxItem(string text, string value, int imageIndex, bool isDir) : this(text, value, imageIndex, isDir, false) { }

        public skinListboxItem(string text, string value, int imageIndex, bool isDir, bool isDrive)
        {
            Text = text;
            Value = value;
            ImageIndex = imageIndex;
            IsDir = isDir;
            IsDrive = isDrive;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public class skinListbox : ListBox
    {
        public enum PagingDirection { UP, DOWN, Up = UP, Down = DOWN }

        public ArrayList ListImages = new ArrayList();
        public ArrayList FBListImages = new ArrayList();

        public event EventHandler SingleClick;
        public event KeyEventHandler ListKeyDown;

        private Timer pager = new Timer();
        private PagingDirection paging;

        public skinListbox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            ItemHeight = 32;
            IntegralHeight = false;
            pager.Interval = 400;
            pager.Tick += delegate { Page(); };
        }

        public new skinListboxItem SelectedItem
        {
            get { return (skinListboxItem)base.SelectedItem; }
        }

        public skinListboxItem AbsoluteItem
        {
            get { return SelectedItem; }
        }

        public void ClearList()
        {
            Items.Clear();
        }

        /// <summary>
        /// Moves the selection one page at once, then a page more at each tick until stopPaging.
        /// </summary>
        public void startPaging(PagingDirection direction)
        {
            paging = direction;
            Page();
            pager.Start();
        }

        public void stopPaging()
        {
            pager.Stop();
        }

        private void Page()
        {
            int page = Math.Max(1, ClientSize.Height / ItemHeight);
            int index = SelectedIndex + (paging == PagingDirection.UP ? -page : page);
            if (Items.Count > 0)
                SelectedIndex = Math.Max(0, Math.Min(Items.Count - 1, index));
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (SingleClick != null) SingleClick(this, e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (ListKeyDown != null) ListKeyDown(this, e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= Items.Count) return;
            skinListboxItem item = (skinListboxItem)Items[e.Index];
            ArrayList images = item.IsDrive ? FBListImages : ListImages;
            Image image = item.ImageIndex < images.Count ? images[item.ImageIndex] as Image : null;
            int h = e.Bounds.Height;
            if (image != null) e.Graphics.DrawImage(image, e.Bounds.X, e.Bounds.Y, h, h);
            TextRenderer.DrawText(e.Graphics, item.Text, Font, new Rectangle(e.Bounds.X + h, e.Bounds.Y, e.Bounds.Width - h, h),
                e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }
    }
}

namespace CFControls
{
    /// <summary>
    /// The same list under the SDK's short namespace.
    /// </summary>
    public class skinListbox : centrafuse.Plugins.CFControls.skinListbox { }

    public class skinListboxItem : centrafuse.Plugins.CFControls.skinListboxItem
    {
        public skinListboxItem(string text, string value) : base(text, value) { }
    }
}
