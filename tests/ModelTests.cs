/*
 * Checks the map model's URL building and the browser callback without any host.
 * GenerateIFramePath and GeneratePreviewPath turn addresses into query values: spaces become
 * underscores and other characters are percent-encoded. The preview adds WB=True and sets AK=0.
 * The callback test checks that the event reports the browser and its address.
 */
using System.Windows.Forms;
using LMGoogleMap.Helper;
using LMGoogleMap.Model;
using Xunit;

namespace LMGoogleMap.Tests
{
    public class ModelTests
    {
        [Fact]
        public void MapPathsFollowTheirRules()
        {
            var map = new Map { DestinationLocation = new Location { Address = "Rue d'Or 5" }, SourceLocation = new Location { Address = "A & B" } };
            // "Rue d'Or 5" becomes Rue_d%27Or_5 and "A & B" becomes A_%26_B; the size gets "px"
            // and LANG follows the argument.
            map.GenerateIFramePath("fr", 486, 396, false);
            Assert.Equal("https://www.mapservice.example/fr/GoogleMapAPI/?Adresse1=Rue_d%27Or_5&Adresse2=A_%26_B&width=486px&height=396px&SV=True&ControlsEnabled=False&AK=1&LANG=fr", map.IFramePath);
            map.GenerateIFramePath("fr", 486, 396, true);
            // With the last argument true, the width parameter is left out.
            Assert.Contains("&Adresse2=A_%26_B&height=396px&", map.IFramePath);

            map.SourceLocation = null;
            map.GeneratePreviewPath("en", 300, 200);
            // With no source there is no Adresse2. With "en", the path keeps /fr/ while LANG=en.
            Assert.Equal("https://www.mapservice.example/fr/GoogleMapAPI/?Adresse1=Rue_d%27Or_5&width=300px&height=200px&SV=True&ControlsEnabled=False&WB=True&AK=0&LANG=en", map.PreviewPath);
        }

        [Fact]
        public void CallbackReportsTheBrowser()
        {
            using (var browser = new WebBrowser())
            {
                var callback = new CallbackObject(browser);
                // Called before any handler is attached, it must not throw.
                callback.JavascriptCompleted();
                object sender = null;
                WebBrowserDocumentCompletedEventArgs args = null;
                callback.JavascriptCompletedEvent += (s, e) => { sender = s; args = e; };
                callback.JavascriptCompleted();
                Assert.Same(browser, sender);
                Assert.Equal(browser.Url, args.Url);
            }
        }
    }
}
