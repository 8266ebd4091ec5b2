/*
 * Drives one map element through a fresh host fixture per test and checks what the host would see:
 * wrapper layout after Init for desktop and mobile, a JSON save and load round trip, the
 * line-by-line reading of legacy pages chosen by page version, drawing with and without a preview
 * bitmap, property bags, deep copies and the answers to host queries. Each test calls Start first,
 * because Start sets the mobile flag and runs Init on the shared element. HostTab records the
 * option and position calls as strings so that their arguments can be compared in one assertion.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using LMGoogleMap.Model;
using LMHypPageWRP11;
using Xunit;

namespace LMGoogleMap.Tests
{
    public class ElementTests : HostFixture
    {
        [Fact]
        public void InitBindsResourcesAndSetsMobileLayout()
        {
            Start();
            Assert.Equal(100, Element.m_bmpThumbnail.Width);
            Assert.IsType<GoogleMapPropertyClass>(Element.GetPropertyClass());
            Assert.True(Element.SupportsApparition);
            Assert.True(Wrapper.IsCanBeParent);
            Assert.Equal(0, Wrapper.IsFullWidth);

            // Start runs Init again on the same element and wrapper; under mobile it sets floating
            // 1, top and bottom margins 3, left margin 0, full width 1, and turns parenting off.
            Start(mobile: true);
            Assert.False(Wrapper.IsCanBeParent);
            Assert.Equal(new[] { 1, 3, 3, 0, 1 }, new[] { Wrapper.floating, Wrapper.margin_top, Wrapper.margin_bottom, Wrapper.margin_left, Wrapper.IsFullWidth });
        }

        [Fact]
        public void SaveThenLoadKeepsTheMap()
        {
            Start();
            // The assertion shows that Save rebuilds IFramePath with the language taken as "fr"
            // from "fr-FR".
            Kernel.ApplicationLanguage = "fr-FR";
            Element.Map = new Map { Type = MapType.Direction, Zoom = 9, GenerateControls = true, DestinationLocation = new Location { Address = "Lyon" }, SourceLocation = new Location { Address = "Nice" } };
            var saved = Written(fio => Element.Save(fio));
            Assert.Contains("LANG=fr", Element.Map.IFramePath);

            // A second element on the same wrapper reads back what the first one wrote.
            var loaded = new OBJGoogleMap();
            loaded.Init(Wrapper);
            Assert.True(loaded.Load(Page(saved)));
            Assert.Equal(MapType.Direction, loaded.Map.Type);
            Assert.Equal(9, loaded.Map.Zoom);
            Assert.True(loaded.Map.GenerateControls);
            Assert.Equal("Nice", loaded.Map.SourceLocation.Address);
            Assert.Equal("Lyon", loaded.GetInfo());
            // Exactly one Invalidate reached the wrapper across the save and the successful load.
            Assert.Equal(1, Invalidations);
            // Text that is not JSON makes Load return false instead of throwing.
            Assert.False(loaded.Load(Page("{not json")));
        }

        [Fact]
        public void LoadReadsLegacyPages()
        {
            Start();
            // This version gives 9,000,025,003, which makes Load read the old line format:
            // address, destination "lat,lng", centre "lat,lng", zoom, directions flag.
            Kernel.PageVersion = "9.0.25.3";
            Assert.True(Element.Load(Page("Paris, France", "48.85,2.35", "48.86,2.36", "12", "True")));
            Assert.Equal("48.85", Element.Map.DestinationLocation.Latitude);
            Assert.Equal("2.35", Element.Map.DestinationLocation.Longitude);
            Assert.Equal("2.36", Element.Map.CenterPosition.Longitude);
            Assert.Equal(12, Element.Map.Zoom);
            Assert.True(Element.m_directions);

            // An address of "NULL" drops the destination even though coordinates follow. A centre
            // of "NULL" gives no centre, a zoom of "NULL" gives 15, and "no" turns directions off.
            Assert.True(Element.Load(Page("NULL", "48.85,2.35", "NULL", "NULL", "no")));
            Assert.Null(Element.Map.DestinationLocation);
            Assert.Null(Element.Map.CenterPosition);
            Assert.Equal(15, Element.Map.Zoom);
            Assert.False(Element.m_directions);
        }

        [Fact]
        public void LoadOfACutLegacyPageFails()
        {
            Start();
            Kernel.PageVersion = "8.5";
            // Only two of the five lines are given. Load returns false rather than letting the
            // stub's EndOfStreamException out.
            Assert.False(Element.Load(Page("Paris, France", "48.85,2.35")));
        }

        [Fact]
        public void DrawShowsThumbnailOrPreview()
        {
            Start();
            var canvas = new Bitmap(486, 396);
            using (var g = Graphics.FromImage(canvas))
            {
                g.Clear(Color.White);
                Element.Draw(g, 0, 0, 486, 396);
            }
            // Without a map bitmap, Draw leaves the corner pixel black and the centre with a red
            // channel between 150 and 220.
            Assert.Equal(Color.Black.ToArgb(), canvas.GetPixel(0, 0).ToArgb());
            Assert.InRange(canvas.GetPixel(243, 198).R, 150, 220);

            Element.m_bmpMap = new Bitmap(10, 10);
            using (var g = Graphics.FromImage(Element.m_bmpMap)) g.Clear(Color.Red);
            using (var g = Graphics.FromImage(canvas))
            {
                g.Clear(Color.White);
                Element.Draw(g, 0, 0, 486, 396);
            }
            // Once m_bmpMap is set, it is stretched over the whole area: the centre is red and the
            // corner stays white.
            Assert.Equal(Color.Red.ToArgb(), canvas.GetPixel(243, 198).ToArgb());
            Assert.Equal(Color.White.ToArgb(), canvas.GetPixel(0, 0).ToArgb());

            Element.m_bmpThumbnail = Element.m_bmpMap;
            var thumbnail = new Bitmap(20, 20);
            using (var g = Graphics.FromImage(thumbnail)) Element.DrawThumbnail(g, 20, 20);
            Assert.Equal(Color.Red.ToArgb(), thumbnail.GetPixel(10, 10).ToArgb());
        }

        [Fact]
        public void PropertyBagSetsTheMap()
        {
            Start();
            Element.Map = new Map { DestinationLocation = new Location { Address = "Lyon" }, SourceLocation = new Location { Address = "Nice" } };
            // adresse1 sets the destination, an empty adresse2 removes the source, and streetView
            // and controlsEnabled set their flags.
            Element.ApplyPropertyBag("{\"adresse1\":\"Rome\",\"adresse2\":\"\",\"streetView\":false,\"controlsEnabled\":true}");
            Assert.Equal("Rome", Element.Map.DestinationLocation.Address);
            Assert.Null(Element.Map.SourceLocation);
            Assert.False(Element.Map.EnableStreetView);
            Assert.True(Element.Map.GenerateControls);

            Element.ApplyPropertyBag("{\"adresse1\":\"Rome\",\"adresse2\":\"Nice\",\"streetView\":true,\"controlsEnabled\":true}");
            Assert.Equal("Nice", Element.Map.SourceLocation.Address);
            Assert.True(Element.Map.EnableStreetView);
        }

        [Fact]
        public void CopyIsIndependent()
        {
            Start();
            Element.Map = new Map { DestinationLocation = new Location { Address = "Lyon" } };
            Element.m_directions = true;
            var copy = new OBJGoogleMap();
            copy.Init(Wrapper);
            copy.CopyFrom(Element);
            // Changing the copy's destination leaves the original's, so CopyFrom copies the
            // locations rather than sharing them. m_directions is carried over too.
            copy.Map.DestinationLocation.Address = "Rome";
            Assert.Equal("Lyon", Element.GetInfo());
            Assert.True(copy.m_directions);
        }

        [Fact]
        public void AnswersHostQueries()
        {
            Start();
            int w = 0, h = 0;
            Element.GetDefaultWH(ref w, ref h);
            // On desktop the default size is 486×396; on mobile it is 245×200, as the end of this
            // test shows.
            Assert.Equal((486, 396), (w, h));
            Assert.Equal("", Element.GetInfo());
            Assert.Equal("GoogleMap", Element.GetPresetName());
            Assert.Equal("GoogleMap {", Element.SetPageMarkerTag());
            Assert.Equal(0, Element.WantLink());
            Assert.False(Element.WantDefaultMouseEvents());
            Assert.Equal("GoogleMap1", Element.ObjectName);
            // With no page object, the code is "en", from the kernel's "en-US". Once
            // PageObjectName names a page, that page's WebResLang wins.
            Assert.Equal("en", Element.GetLanguageCode());
            Kernel.Objects["Page1"] = new CLMPage { WebResLang = "de" };
            Kernel.PageObjectName = "Page1";
            Assert.Equal("de", Element.GetLanguageCode());

            var tab = new HostTab();
            Element.SetTabOptions(tab);
            Element.SetTabPosition(tab);
            // SetTabOptions calls Init with the preset name. SetTabPosition calls InitTP with nine
            // flags, compressed here to T and F, and makes the tab visible.
            Assert.Equal(new[] { "Init GoogleMap1 GoogleMap", "InitTP GoogleMap1 TTTFFTTTT" }, tab.Calls);
            Assert.True(tab.Visible);

            Start(mobile: true);
            Element.GetDefaultWH(ref w, ref h);
            Assert.Equal((245, 200), (w, h));
        }

        [Fact]
        public void PropertyGridHidesLinkMembers()
        {
            Start();
            var props = Element.GetPropertyClass();
            // Only browsable properties are listed: the link, tooltip, rollover and action members
            // must be hidden from the grid.
            var browsable = TypeDescriptor.GetProperties(props, new Attribute[] { BrowsableAttribute.Yes }).Cast<PropertyDescriptor>().Select(p => p.Name);
            Assert.Empty(browsable.Intersect(new[] { "Link", "ToolTip", "RollOver", "Event_Action" }));

            var link = TypeDescriptor.GetProperties(props)["ToolTip"];
            // The wrapped descriptor passes GetValue to the base descriptor and keeps its name.
            var wrapped = new GoogleMapPropertyClass.ObjectPropertyDescriptor(ref link, Wrapper);
            Assert.Equal("", wrapped.GetValue(props));
            Assert.Equal("ToolTip", wrapped.Name);
        }
    }

    /// <summary>The host's options and position tabs, as the element drives them.</summary>
    public class HostTab
    {
        public System.Collections.Generic.List<string> Calls = new System.Collections.Generic.List<string>();
        public bool Visible;
        public void Init(LMHypKernelWrp11.CLMObject obj, string preset) => Calls.Add($"Init {obj.objectname} {preset}");
        /// <summary>
        /// params collects the flags so that any count is recorded, one letter each.
        /// </summary>
        public void InitTP(LMHypKernelWrp11.CLMObject obj, params bool[] flags) => Calls.Add($"InitTP {obj.objectname} " + string.Concat(flags.Select(f => f ? "T" : "F")));
    }
}
