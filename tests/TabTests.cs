/*
 * Opens the map's settings tab in a shown form and drives its controls as a user would, checking
 * the element, the kernel's undo and change lists, and the preview browser. Open builds a new tab
 * page and lets the element fill it. Find looks up controls by name. Raise calls WinForms'
 * protected On methods by reflection to play key and focus events. One tab is cached per dllname,
 * so a second map reuses it. The title test pumps messages because the browser reports from
 * another thread.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CefSharp.WinForms;
using LMHypKernelWrp11;
using Xunit;

namespace LMGoogleMap.Tests
{
    public class TabTests : HostFixture
    {
        /// <summary>
        /// The form is shown so that the tab's controls get created.
        /// </summary>
        private readonly Form m_window = new Form();

        private TabGoogleMap Open(OBJGoogleMap element)
        {
            var page = new TabPage();
            // The page from an earlier Open is removed, so each call works on a fresh page.
            m_window.Controls.Clear();
            m_window.Controls.Add(page);
            m_window.Show();
            element.ShowTabElement(page);
            return (TabGoogleMap)page.Controls[0];
        }

        public override void Dispose()
        {
            m_window.Dispose();
            base.Dispose();
        }

        private static T Find<T>(Control tab, string name) where T : Control
        {
            // Searches nested controls, and throws if no control has the name.
            return (T)tab.Controls.Find(name, true)[0];
        }

        private static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        [Fact]
        public void OneTabPerDllIsReusedForAnotherObject()
        {
            var first = Open(Start());
            var other = new OBJGoogleMap();
            other.Init(new CLMObject(Kernel) { objectname = "GoogleMap2", dllname = "LMGoogleMap", w = 486, h = 396 });
            // A second object with the same dllname gets the same tab back, now bound to the other
            // element.
            Assert.Same(first, Open(other));
            Assert.Same(other, first.m_googlemap);
            var browser = Find<ChromiumWebBrowser>(first, "MapPreviewWebBrowser");
            // Reads the event's delegate by reflection: rebinding must leave one title handler,
            // not add a second.
            var titleChanged = (Delegate)typeof(ChromiumWebBrowser).GetField("TitleChanged", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(browser);
            Assert.Single(titleChanged.GetInvocationList());
            var images = (ImageList)typeof(TabGoogleMap).GetField("ImageUtilList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(first);
            Assert.Equal(6, images.Images.Count);
            // On desktop the name panel is hidden; NamePanelShowsOnMobile checks the mobile case.
            Assert.False(Find<Panel>(first, "PanelName").Visible);
        }

        [Fact]
        public void NewMapTakesDestinationFromCultureAndPreviews()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under es-ES a new map gets "Madrid, España" as its destination. The preview URL
            // encodes the comma as %2C and ñ as its UTF-8 bytes.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("es-ES");
            try
            {
                var tab = Open(Start());
                Assert.Equal("Madrid, España", Element.Map.DestinationLocation.Address);
                Assert.Equal("Madrid, España", Find<TextBox>(tab, "Address1TextBox").Text);
                Assert.Equal(Element.Map.PreviewPath, Find<ChromiumWebBrowser>(tab, "MapPreviewWebBrowser").Address);
                Assert.Contains("?Adresse1=Madrid%2C_Espa%C3%B1a&", Element.Map.PreviewPath);
            }
            finally
            {
                // The culture is restored even on failure, since later tests run on the same
                // thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AddressBoxesCommitOnEnterAndRestoreOnEscape()
        {
            var tab = Open(Start());
            var destination = Find<TextBox>(tab, "Address1TextBox");
            destination.Text = "Lyon";
            // Enter commits the box: the destination is set, one undo step and one change are
            // recorded, and the preview reloads.
            Raise(destination, "OnKeyUp", new KeyEventArgs(Keys.Return));
            Assert.Equal("Lyon", Element.Map.DestinationLocation.Address);
            Assert.Single(Kernel.UndoSteps);
            Assert.Equal(new[] { "GoogleMap1" }, Kernel.ReflectedChanges);
            Assert.Contains("Adresse1=Lyon", Find<ChromiumWebBrowser>(tab, "MapPreviewWebBrowser").Address);

            destination.Text = "Lyo";
            // Escape puts back the map's address. With no destination, the box is emptied.
            Raise(destination, "OnKeyUp", new KeyEventArgs(Keys.Escape));
            Assert.Equal("Lyon", destination.Text);
            Element.Map.DestinationLocation = null;
            Raise(destination, "OnKeyUp", new KeyEventArgs(Keys.Escape));
            Assert.Equal("", destination.Text);

            var source = Find<TextBox>(tab, "AddressDirection1TextBox");
            source.Text = "Nice";
            Raise(source, "OnLeave", EventArgs.Empty);
            Assert.Equal("Nice", Element.Map.SourceLocation.Address);
            // Leaving again with the same text adds no undo step, so the count is 2: Enter once
            // and the first leave.
            Raise(source, "OnLeave", EventArgs.Empty);
            Assert.Equal(2, Kernel.UndoSteps.Count);
        }

        [Fact]
        public void MapTypeAndCheckBoxesSetTheMap()
        {
            var tab = Open(Start());
            var group = Find<GroupBox>(tab, "DirectionGroupBox");
            var type = Find<ComboBox>(tab, "MapTypeDropDownList");
            // Index 1 is Direction and shows the direction group. Going back to index 0 drops the
            // source and hides the group.
            type.SelectedIndex = 1;
            Assert.Equal(Model.MapType.Direction, Element.Map.Type);
            Assert.True(group.Visible);
            Element.Map.SourceLocation = new Model.Location { Address = "Nice" };
            type.SelectedIndex = 0;
            Assert.Null(Element.Map.SourceLocation);
            Assert.False(group.Visible);

            Find<CheckBox>(tab, "EnableStreetViewCheckBox").Checked = false;
            Find<CheckBox>(tab, "ShowControlsCheckBox").Checked = true;
            Assert.False(Element.Map.EnableStreetView);
            Assert.True(Element.Map.GenerateControls);
            // Four undo steps: two type changes and two check boxes.
            Assert.Equal(4, Kernel.UndoSteps.Count);
        }

        [Fact]
        public void PreviewTitleShowsDistanceAndRefreshes()
        {
            var tab = Open(Start());
            // The browser raises TitleChanged on its own thread, not the tab's.
            var page = new Thread(() => Find<ChromiumWebBrowser>(tab, "MapPreviewWebBrowser").SetTitle("{\"errorCode\":\"OK\",\"distance\":\"12 km\"}"));
            page.Start();
            page.Join();
            var clock = Stopwatch.StartNew();
            while (Kernel.ReflectedChanges.Count == 0 && clock.ElapsedMilliseconds < 5000) Application.DoEvents();
            // A title in JSON with errorCode OK puts the distance into the label and reports one
            // change.
            Assert.Equal("12 km", Find<Label>(tab, "DistanceLabel").Text);
            Assert.Equal(new[] { "GoogleMap1" }, Kernel.ReflectedChanges);
        }

        [Fact]
        public void NamePanelShowsOnMobile()
        {
            Assert.True(Find<Panel>(Open(Start(mobile: true)), "PanelName").Visible);
        }
    }
}
