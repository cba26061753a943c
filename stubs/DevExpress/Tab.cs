// Stand-in for DevExpress's WinForms controls: the tab control and its pages, on System.Windows.Forms.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
    // Only the selected page is visible; the headers are a painted strip along the top.
    public class XtraTabControl : Control
    {
        const int HeaderHeight = 24;
        readonly List<Rectangle> headers = new List<Rectangle>();
        DefaultBoolean showTabHeader;
        int selected = -1;

        public XtraTabControl()
        {
            TabPages = new XtraTabPageCollection(this);
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        public XtraTabPageCollection TabPages { get; }
        int Header => showTabHeader == DefaultBoolean.False ? 0 : HeaderHeight;

        public DefaultBoolean ShowTabHeader
        {
            get => showTabHeader;
            set { showTabHeader = value; PerformLayout(); Invalidate(); }
        }

        public int SelectedTabPageIndex
        {
            get => selected;
            set
            {
                if (value < 0 || value >= TabPages.Count) return;
                selected = value;
                for (int i = 0; i < TabPages.Count; i++) TabPages[i].Visible = i == value;
                Invalidate();
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            for (int i = 0; i < TabPages.Count; i++)
                TabPages[i].SetBounds(0, Header, Width, Math.Max(0, Height - Header));
            base.OnLayout(e);
        }

        /// <summary>
        /// Headers are plain grey and white rectangles, each as wide as its text plus 20 pixels,
        /// whatever the look-and-feel, whereas DevExpress paints them from the active skin.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            headers.Clear();
            if (Header == 0) return;
            int x = 2;
            for (int i = 0; i < TabPages.Count; i++)
            {
                var page = TabPages[i];
                int w = TextRenderer.MeasureText(page.Text, Font).Width + 20;
                var r = new Rectangle(x, 2, w, Header - 2);
                headers.Add(r);
                using (var b = new SolidBrush(i == selected ? Color.White : Color.FromArgb(230, 230, 230)))
                    e.Graphics.FillRectangle(b, r);
                e.Graphics.DrawRectangle(Pens.Silver, r);
                TextRenderer.DrawText(e.Graphics, page.Text, Font, r, page.PageEnabled ? Color.Black : Color.Gray,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                x += w + 2;
            }
            e.Graphics.DrawLine(Pens.Silver, 0, Header - 1, Width, Header - 1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            int i = headers.FindIndex(r => r.Contains(e.Location));
            if (i >= 0 && TabPages[i].PageEnabled) SelectedTabPageIndex = i;
        }
    }

    public class XtraTabPageCollection
    {
        readonly XtraTabControl owner;
        readonly List<XtraTabPage> pages = new List<XtraTabPage>();
        internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }
        public int Count => pages.Count;
        public XtraTabPage this[int index] => pages[index];

        public void Add(XtraTabPage page)
        {
            pages.Add(page);
            page.Visible = false;
            owner.Controls.Add(page);
            if (owner.SelectedTabPageIndex < 0) owner.SelectedTabPageIndex = 0;
            owner.PerformLayout();
            owner.Invalidate();
        }

        public void AddRange(XtraTabPage[] pages) { foreach (var p in pages) Add(p); }
    }

    public class XtraTabPage : Panel
    {
        // A page built before it joins a tab control already has the wizard's page size, so the
        // children placed and anchored from its ClientSize keep their margins when it is laid out.
        protected override Size DefaultSize => new Size(1080, 760);
        bool enabled = true;
        public bool PageEnabled { get => enabled; set { enabled = value; Parent?.Invalidate(); } }
    }
}
