// Stand-in for CefSharp's browser (CefSharp.WinForms), which is not served here: a renderer is not
// rebuilt. It keeps and paints the address it is given; no page runs in it, so SetTitle plays the
// page setting its title.
using System;
using System.Windows.Forms;

namespace CefSharp
{
    public class TitleChangedEventArgs : EventArgs
    {
        public TitleChangedEventArgs(string title)
        {
            Title = title;
        }

        public string Title { get; }
    }
}

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control
    {
        public bool ActivateBrowserOnCreation { get; set; }
        public string Address { get; private set; }
        public event EventHandler<TitleChangedEventArgs> TitleChanged;

        public void LoadUrl(string url)
        {
            Address = url;
            Invalidate();
        }

        public void SetTitle(string title)
        {
            TitleChanged?.Invoke(this, new TitleChangedEventArgs(title));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, Address, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
        }
    }
}
