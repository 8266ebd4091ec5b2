/*
 * Publishes a map whose iframe path was built in StartWithMap and checks the pieces of the page:
 * the CSS rule from the base class, the layout div with or without frame strings, desktop and
 * mobile scripts, and the count of exported maps kept in the kernel's application data. Pre adds
 * one to GoogleOutJS for each map and Next empties it, so the two must bracket a page's exports.
 */
using LMGoogleMap.Model;
using Xunit;

namespace LMGoogleMap.Tests
{
    public class PublishTests : HostFixture
    {
        private void StartWithMap(bool mobile, bool controls)
        {
            Start(mobile);
            Element.Map = new Map { GenerateControls = controls, DestinationLocation = new Location { Address = "Lyon" } };
            // The path is built here because the layout export puts IFramePath into data-src.
            Element.Map.GenerateIFramePath("en", 486, 396, false);
        }

        [Fact]
        public void ExportsCssAndLayout()
        {
            StartWithMap(false, false);
            var css = Written(fio => Element.ExportCSSObject(fio, "", "", "GoogleMap1", 3, true, 10, 20, 486, 396));
            Assert.Contains("#GoogleMap1 {position:absolute; left:10px; top:20px; width:486px; height:396px; z-index:3;", css);

            int tab = 0;
            // Empty frame strings put the iframe straight into the outer div, with no Inner div.
            var plain = Written(fio => Element.ExportHTMLLayoutObjectPre(fio, "", "", "", "GoogleMap1", ref tab));
            Assert.StartsWith("<div id='GoogleMap1'>\n  <iframe name='GoogleMap1Inner' data-src='" + Element.Map.IFramePath + "'", plain);
            Assert.DoesNotContain("<div id='GoogleMap1Inner'>", plain);

            // Frame strings wrap an Inner div, indented one level further, that holds the iframe.
            var framed = Written(fio => Element.ExportHTMLLayoutObjectPre(fio, "<b>", "</b>", "", "GoogleMap1", ref tab));
            Assert.Contains("    <b>\n  <div id='GoogleMap1Inner'>\n    <iframe name='GoogleMap1Inner' data-src='https://www.mapservice.example/fr/GoogleMapAPI/?Adresse1=Lyon&", framed);
            Assert.Contains("  </b>\n</div>", framed);
        }

        [Fact]
        public void ExportsDesktopAndMobileScript()
        {
            StartWithMap(false, false);
            // On desktop, strBaseParam becomes the argument of LMGoogleMap(...), stored in
            // LMObjects, followed by a visibility toggle and a resize trigger.
            var desktop = Written(fio => Element.ExportToDHTML(fio, "GoogleMap1", "'p'"));
            Assert.StartsWith("LMObjects[objindex++] = LMGoogleMap('p');\ndocument.getElementById('GoogleMap1').ToggleVisibleState", desktop);
            Assert.Contains("google.maps.event.trigger(document.getElementById('GoogleMap1'), \"resize\");", desktop);

            StartWithMap(true, true);
            // On mobile with controls, strBaseParam is written as its own first line, then
            // LoadGoogleMaps and BindAddressControl.
            var mobile = Written(fio => Element.ExportToDHTML(fio, "GoogleMap1", "var p;"));
            Assert.StartsWith("var p;\nLoadGoogleMaps('GoogleMap1');\nBindAddressControl('GoogleMap1');\n", mobile);
        }

        [Fact]
        public void CountsExportedMapsThenClears()
        {
            StartWithMap(false, false);
            Written(fio => Element.ExportDHTMLOtherScriptPre(fio, 0, fio));
            Written(fio => Element.ExportDHTMLOtherScriptPre(fio, 0, fio));
            // Two Pre calls count up from a missing key, which reads as "", to "2".
            Assert.Equal("2", Kernel.ApplicationData["GoogleOutJS"]);
            Written(fio => Element.ExportDHTMLOtherScriptNext(fio, 0, fio));
            Assert.Equal("", Kernel.ApplicationData["GoogleOutJS"]);
        }
    }
}
