// The example host: a stand-in for the website-builder program, which is not to be had. It does the
// host's part for one map, through the stand-ins in stubs/: it loads PAGE, shows the map's settings
// tab beside its canvas, and on closing saves PAGE and publishes PAGE.html.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LMHypKernelWrp11;
using LMWebCreatorCommon;

namespace LMGoogleMap.Example
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: LMGoogleMapExample.exe PAGE [--mobile]");
                return 2;
            }
            string page = Path.GetFullPath(args[0]);
            // IndexOf > 0 counts "--mobile" only after the page path, so a first argument is
            // always taken as the page. The flag is set before GetDefaultWH and Init so that the
            // object gets its mobile size and layout.
            Context.CoreCtx.IsMobile = Array.IndexOf(args, "--mobile") > 0;

            var kernel = new CLMKernel { CurrentPageFilename = page };
            var obj = new CLMObject(kernel) { objectname = "GoogleMap1", dllname = "LMGoogleMap" };
            var map = new OBJGoogleMap();
            // The default size is asked first so that obj.w and obj.h are set before the canvas
            // and the window are sized from them.
            map.GetDefaultWH(ref obj.w, ref obj.h);
            map.Init(obj);
            // A page that does not exist is not an error: the map keeps its defaults, and the file
            // is created on closing.
            if (File.Exists(page))
            {
                using (var fio = new KernFileIO.KernFileIO(File.OpenRead(page)))
                    if (!map.Load(fio)) Console.Error.WriteLine(page + ": the map could not be loaded");
            }

            var canvas = new Panel { Dock = DockStyle.Left, Width = obj.w + 16, Padding = new Padding(8) };
            // The map is drawn at an 8-pixel inset, which matches the canvas padding.
            canvas.Paint += (s, e) => map.Draw(e.Graphics, 8, 8, obj.w, obj.h);
            obj.Invalidated += (s, e) => canvas.Invalidate();
            var tab = new TabPage("GoogleMap");
            var tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(tab);
            var window = new Form { Text = "LMGoogleMap: " + page, ClientSize = new Size(obj.w + 740, Math.Max(obj.h + 16, 480)) };
            window.Controls.Add(tabs);
            // WinForms docks the last-added control first, so the Left canvas takes its strip
            // before the Fill tab control takes the rest.
            window.Controls.Add(canvas);
            map.ShowTabElement(tab);
            // Blocks until the window closes, so saving and publishing see every edit made in the
            // tab.
            Application.Run(window);

            // File.Create truncates, so the page that was loaded is overwritten.
            using (var fio = new KernFileIO.KernFileIO(File.Create(page)))
                map.Save(fio);
            using (var fio = new KernFileIO.KernFileIO(File.Create(page + ".html")))
            {
                int tabIndex = 0;
                // The exports are called in a fixed order: CSS in the head, the layout in the
                // body, then the script parts Pre, ToDHTML, Next. One writer is passed as both
                // page and script output, so the script goes inline.
                fio.WriteString("<html><head><style>");
                map.ExportCSSObject(fio, "", "", "GoogleMap1", 1, true, 0, 0, obj.w, obj.h);
                fio.WriteString("</style></head><body>");
                map.ExportHTMLLayoutObjectPre(fio, "", "", "", "GoogleMap1", ref tabIndex);
                fio.WriteString("<script>");
                map.ExportDHTMLOtherScriptPre(fio, 1, fio);
                map.ExportToDHTML(fio, "GoogleMap1", "'GoogleMap1'");
                map.ExportDHTMLOtherScriptNext(fio, 1, fio);
                fio.WriteString("</script></body></html>");
            }
            return 0;
        }
    }
}
