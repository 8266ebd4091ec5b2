/*
 * Holds a map's settings and turns them into query-string URLs for an embedded map page. The
 * source and destination addresses are made URL-safe by ReplaceCharactersForHtml, then joined with
 * size, Street View, controls and language parameters. GenerateIFramePath fills IFramePath and
 * GeneratePreviewPath fills PreviewPath; each stays null until its method runs and must be rerun
 * after settings change.
 */
using LMGoogleMap.Model;
using System;

namespace LMGoogleMap.Model
{
    public class Map
    {
        public MapType Type { get; set; }
        public int Zoom { get; set; }
        public string IFramePath { get; private set; }
        public bool EnableStreetView { get; set; }
        public bool GenerateControls { get; set; }
        public Location SourceLocation { get; set; }
        public Location DestinationLocation { get; set; }
        public Position CenterPosition { get; set; }

        /// <summary>
        /// Defaults are zoom 15, Street View on and controls off; both locations stay null until
        /// set.
        /// </summary>
        public Map()
        {
            this.Zoom = 15;
            this.EnableStreetView = true;
            this.GenerateControls = false;
        }

        /// <summary>
        /// Spaces become underscores, then the address is escaped for the query string, so
        /// "Rue d'Or 5" becomes "Rue_d%27Or_5" and "A &amp; B" becomes "A_%26_B".
        /// </summary>
        private string ReplaceCharactersForHtml(string input)
        {
            string output = Uri.EscapeDataString(input.Replace(" ", "_"));
            return output.Replace("'", "%27");
        }

        public void GenerateIFramePath(string lang, int width, int height, bool isMobileFullWidth)
        {
            var originAdresse2 = "";
            // The source goes in as Adresse2 and the destination as Adresse1, which opens the
            // query with '?'; a null location's parameter is left out.
            if (this.SourceLocation != null)
                originAdresse2 = "&Adresse2=" + ReplaceCharactersForHtml(this.SourceLocation.Address);

            var originAdresse1 = "";
            if (this.DestinationLocation != null)
                originAdresse1 = "?Adresse1=" + ReplaceCharactersForHtml(this.DestinationLocation.Address);

            // With destination "Main St", no source, width 400, height 300, Street View on,
            // controls off, lang "fr" and isMobileFullWidth false, the query is
            // ?Adresse1=Main_St&width=400px&height=300px&SV=True&ControlsEnabled=False&AK=1&LANG=fr;
            // when isMobileFullWidth is true, the width parameter is dropped.
            IFramePath = "https://www.mapservice.example/fr/GoogleMapAPI/"
                + originAdresse1
                + originAdresse2
                + (isMobileFullWidth ? "&" : "&width=" + width.ToString() + "px&")
                + "height=" + height.ToString() + "px&"
                + "SV=" + EnableStreetView.ToString() + "&"
                + "ControlsEnabled=" + GenerateControls.ToString() + "&"
                + "AK=1&"
                + "LANG=" + lang;
        }

        public void GeneratePreviewPath(string lang, int width, int height)
        {
            var originAdresse2 = "";
            if (this.SourceLocation != null)
                originAdresse2 = "&Adresse2=" + ReplaceCharactersForHtml(this.SourceLocation.Address);

            var originAdresse1 = "";
            if (this.DestinationLocation != null)
                originAdresse1 = "?Adresse1=" + ReplaceCharactersForHtml(this.DestinationLocation.Address);

            // This uses the same parameters as the iframe URL, except that width is always sent
            // and WB=True with AK=0 replaces AK=1.
            PreviewPath = "https://www.mapservice.example/fr/GoogleMapAPI/"
                + originAdresse1
                + originAdresse2
                + "&width=" + width.ToString() + "px&"
                + "height=" + height.ToString() + "px&"
                + "SV=" + EnableStreetView.ToString() + "&"
                + "ControlsEnabled=" + GenerateControls.ToString() + "&"
                + "WB=True&"
                + "AK=0&"
                + "LANG=" + lang;
        }

        public string PreviewPath { get; private set; }
    }
}
