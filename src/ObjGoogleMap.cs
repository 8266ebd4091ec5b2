/*
 * Implements a map element for a page editor. Init must run first: it stores the wrapped editor
 * object, fetches the kernel, builds the property-grid class and loads the thumbnail, and the
 * later methods read all of these. Load fills the shared Map from either an old five-string layout
 * or one JSON string, and Save always writes Map back as JSON. Draw paints the downloaded preview
 * in m_bmpMap or else the thumbnail. The export methods write a wrapper div holding an iframe,
 * plus script calls keyed by the user id, and ApplyPropertyBagToObject edits the same Map.
 */
#region

using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Resources;
using System.Windows.Forms;
using KernFileIO;
using KernelManageObject;
using LitJson;
using LMGoogleMap.Model;
using LMHypKernelWrp11;
using LMHypPageWRP11;
using LMWebCreatorKernelRes11;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using LMWebCreatorCommon;

#endregion
namespace LMGoogleMap
{
    public class OBJGoogleMap : CLMManageObject
    {
        #region Constructor
        /// <summary>
        /// Set in Init from the wrapped object. Load, Save, the export methods and GetLanguageCode
        /// all call into it, so they need Init to have run.
        /// </summary>
        private CLMKernel m_kernel = null;
        /// <summary>
        /// Holds every setting that is persisted: Save serializes this object whole, and Load or
        /// CopyFrom replaces it.
        /// </summary>
        public Map Map { get; set; }
        /// <summary>
        /// Comes from the "ImageThumbnail" resource. The as-cast leaves it null if that resource is
        /// not a Bitmap.
        /// </summary>
        public Bitmap m_bmpThumbnail;
        /// <summary>
        /// Downloaded preview image. Draw uses it whenever it is non-null. Load resets it to null,
        /// and the download handler disposes the old one before replacing it.
        /// </summary>
        public Bitmap m_bmpMap = null;
        /// <summary>
        /// Set by GenerateImage to the preview page path for this page and object.
        /// </summary>
        protected string m_draw_htmlfilename = null;
        public GoogleMapPropertyClass m_netcomclass;
        private ResourceManager m_resourceManager = null;
        /// <summary>
        /// Counts only downloads that finished without cancellation or error.
        /// </summary>
        public int m_downloads = 0;
        /// <summary>
        /// Read only from the old file layout or copied in CopyFrom. It is a field here, not part
        /// of Map, so the JSON that Save writes does not contain it.
        /// </summary>
        public bool m_directions = false;

        public override void Init(object objet)
        {
            m_resourceManager = new ResourceManager("LMGoogleMap.strings", GetType().Assembly);
            // m_objectwrp reads this field, so it has to be assigned before the GetKernel call and
            // every later use of m_objectwrp in this method.
            m_privateobjectwrp = objet;
            m_objectwrp.GetKernel(out object kernel);
            m_kernel = (CLMKernel)kernel;
            // Created after the wrapper is stored, because the property class receives m_objectwrp
            // and this manager.
            m_netcomclass = new GoogleMapPropertyClass(m_objectwrp, this);
            m_bmpThumbnail = m_resourceManager.GetObject("ImageThumbnail") as Bitmap;
            SupportsApparition = true;
            // In mobile layouts the element takes the full width, accepts no children, and gets
            // 3-unit top and bottom margins with no side margins.
            if ( LMWebCreatorCommon.Context.CoreCtx.IsMobile)
            {
                m_objectwrp.IsCanBeParent = false;
                m_objectwrp.floating = 1;
                m_objectwrp.margin_top = 3;
                m_objectwrp.margin_bottom = 3;
                m_objectwrp.margin_left = 0;
                m_objectwrp.margin_right = 0;
                m_objectwrp.IsFullWidth = 1;
            }
        }

        public override string ObjectName
        {
            get
            {
                if (m_objectwrp == null) return "";
                return m_objectwrp.objectname;
            }
        }

        public CLMObject m_objectwrp
        {
            get
            {
                // Yields null when the stored object is not a CLMObject; ObjectName then returns
                // an empty string.
                return m_privateobjectwrp as CLMObject;
            }
        }

        public override int WantLink()
        {
            return 0;
        }

        public override bool WantDefaultMouseEvents()
        {
            return false;
        }

        #endregion

        #region Save / Load
        public override bool Load(KernFileIO.KernFileIO fio)
        {

            try
            {
                var buff = "";
                if (m_kernel.GetCurPageVersion() <= m_kernel.VersionStringToDouble("9.0.25.3"))
                {
                    Map = new Map();
                    fio.LoadStringW(ref buff);
                    
                    // The destination exists only when an address was stored, so coordinates read
                    // next are dropped if it is missing.
                    if (buff != "NULL") Map.DestinationLocation = new Location { Address = buff };

                    buff = "";
                    fio.LoadStringW(ref buff);
                    buff = buff != "NULL" ? buff : "";
                    if(Map.DestinationLocation != null && !string.IsNullOrEmpty(buff))
                    {
                        // Splits on the comma: "48.85,2.35" gives Latitude "48.85" and Longitude
                        // "2.35". A value with no comma makes index 1 throw, and Load returns
                        // false.
                        Map.DestinationLocation.Latitude = buff.Split(',')[0];
                        Map.DestinationLocation.Longitude = buff.Split(',')[1];
                        Map.Type = MapType.SimpleMap;
                    }
                    

                    buff = "";
                    fio.LoadStringW(ref buff);
                    // The center uses the same comma split. "NULL" leaves CenterPosition null.
                    Map.CenterPosition = buff != "NULL" ? new Position()
                    {
                        Latitude = buff.Split(',')[0], Longitude = buff.Split(',')[1]
                    } : null;

                    buff = "";
                    fio.LoadStringW(ref buff);
                    // "NULL" keeps the zoom that a new Map already has. Text that is not a number
                    // makes int.Parse throw, and Load returns false.
                    Map.Zoom = buff != "NULL" ? int.Parse(buff) : Map.Zoom;

                    fio.LoadStringW(ref buff);
                    // TryParse sets m_directions to false whenever the text is not "true" or
                    // "false".
                    bool.TryParse(buff, out m_directions);
                }
                else
                {
                    fio.LoadStringW(ref buff);
                    Map = JsonConvert.DeserializeObject<Map>(buff);
                }

                // Clearing the preview makes Draw fall back to the thumbnail until a new image is
                // downloaded.
                m_bmpMap = null;
                ReGenerate();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override string SetPageMarkerTag()
        {
            return "GoogleMap {";
        }

        public override bool Save(KernFileIO.KernFileIO fio)
        {
            // The iframe path is built only once, at the first save that finds it null. The
            // language is cut at the first '-', so "fr-FR" gives "fr", and the full-width flag
            // applies only in mobile layouts.
            if (Map.IFramePath == null)
            {
                m_kernel.GetAppliactionLanguage(out string lang);
                var split = lang.Split('-');
                Map.GenerateIFramePath(split[0], m_objectwrp.w, m_objectwrp.h, LMWebCreatorCommon.Context.CoreCtx.IsMobile && m_objectwrp.IsFullWidth == 1);
            }
            // Always writes JSON, whatever the page version, so an element loaded from the old
            // layout is stored as JSON after its next save.
            var json = JsonConvert.SerializeObject(Map);
            fio.WriteString(json);
            return true;
        }
        #endregion

        #region Draw
        /// <summary>
        /// Both branches centre the image in the object's own w and h, not in wi and hi. The offset
        /// is (w - imageWidth) / 2.0 + 0.5, rounded by Convert.ToInt32 to the nearest even integer
        /// on a tie. For w 485 and width 100, 192.5 + 0.5 = 193. For w 486, 193.5 rounds to 194.
        /// </summary>
        public override void Draw(Graphics graf, int xi, int yi, int wi, int hi)
        {
            int decalage_x = 0;
            int decalage_y = 0;

            if (m_bmpMap == null)
            {
                decalage_x = System.Convert.ToInt32((m_objectwrp.w - m_bmpThumbnail.Width) / 2.0 + 0.5);
                decalage_y = System.Convert.ToInt32((m_objectwrp.h - m_bmpThumbnail.Height) / 2.0 + 0.5);

                // Alpha 70 gives a translucent dark backdrop over the whole cell. The border uses
                // wi - 1 and hi - 1 so that its right and bottom edges stay inside the cell.
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(70, 0, 0, 0)))
                {
                    graf.FillRectangle(brush, xi, yi, wi, hi);
                }
                graf.DrawRectangle(Pens.Black, xi, yi, wi - 1, hi - 1);
                graf.DrawImage(m_bmpThumbnail, xi + decalage_x, yi + decalage_y);
            }
            else
            {
                // No backdrop is drawn here. A bitmap larger than the object gives negative
                // offsets, so the image starts left of and above xi, yi.
                decalage_x = System.Convert.ToInt32((m_objectwrp.w - m_bmpMap.Width) / 2.0 + 0.5);
                decalage_y = System.Convert.ToInt32((m_objectwrp.h - m_bmpMap.Height) / 2.0 + 0.5);

                graf.DrawImage(m_bmpMap, xi + decalage_x, yi + decalage_y);
            }
        }

        public override void DrawThumbnail(Graphics graf, int wi, int hi)
        {
            // Stretches the thumbnail to the requested size, whatever its own aspect ratio.
            graf.DrawImage(m_bmpThumbnail, 0, 0, wi, hi);
        }
        #endregion

        #region Export
        /// <summary>
        /// Keeps a counter as text in the "GoogleOutJS" application value: empty becomes 0, then it
        /// is increased and stored back, so "" becomes "1" and "1" becomes "2". Text that is not a
        /// number makes Convert.ToInt32 throw.
        /// </summary>
        public override bool ExportDHTMLOtherScriptPre(KernFileIO.KernFileIO fio, int zindex, KernFileIO.KernFileIO fiojs)
        {
            m_kernel.GetApplicationData("GoogleOutJS", out string existValue);
            var compteur = 0;
            if (!string.IsNullOrEmpty(existValue))
                compteur = System.Convert.ToInt32(existValue);
            compteur++;
            m_kernel.SetApplicationData("GoogleOutJS", System.Convert.ToString(compteur));
            return true;
        }

        public override bool ExportDHTMLOtherScriptNext(KernFileIO.KernFileIO fio, int zindex, KernFileIO.KernFileIO fiojs)
        {
            // Clears the counter that ExportDHTMLOtherScriptPre increments.
            m_kernel.SetApplicationData("GoogleOutJS", "");
            return true;
        }   

        public override bool ExportCSSObject(KernFileIO.KernFileIO fio, string strCSSObj, string strCSSFrame, string userid, int zindex, bool visible, int x, int y,
            int w, int h)
        {
            // The base result is ignored, and this method reports success in every case.
            base.ExportCSSObject(fio, strCSSObj, strCSSFrame, userid, zindex, visible, x, y, w, h);
           
            return true;
        }

        public override bool ExportHTMLLayoutObjectPre(KernFileIO.KernFileIO fio, string strFrameStart, string strFrameEnd, string alt, string userid, ref int tab)
        {
            var lang = this.GetLanguageCode().ToUpper();
            // The URL goes into data-src rather than src, so the iframe markup carries the
            // Save-built path as a data attribute.
            var path = Map.IFramePath;
            // When frame markup is given, it surrounds an inner div with id userid + "Inner". In
            // both branches the iframe is named userid + "Inner".
            if (strFrameStart.Length > 0)
            {
                fio.WriteString($"<div id='{userid}'>");
                fio.WriteString($"    {strFrameStart}");
                fio.WriteString($"  <div id='{userid}Inner'>");
                fio.WriteString($"    <iframe name='{userid}Inner' data-src='{path}' width='100%' height='100%' frameborder=0 scrolling=no >");
                fio.WriteString($"    </iframe>");
                fio.WriteString($"  </div>");
                fio.WriteString($"  {strFrameEnd}");
                fio.WriteString($"</div>");
            }
            else
            {
                fio.WriteString($"<div id='{userid}'>");
                fio.WriteString($"  <iframe name='{userid}Inner' data-src='{path}' width='100%' height='100%' frameborder=0 scrolling=no >");
                fio.WriteString($"  </iframe>");
                fio.WriteString($"</div>");
            }          

            return true;
        }

        public override bool ExportToDHTML(KernFileIO.KernFileIO fio, string userid, string strBaseParam)
        {
            // Mobile output writes the base parameters as they are, then calls LoadGoogleMaps.
            // Desktop output adds an LMGoogleMap object built from those parameters to LMObjects.
            if (LMWebCreatorCommon.Context.CoreCtx.IsMobile)
            {
                fio.WriteString(strBaseParam);
                fio.WriteString($"LoadGoogleMaps('{userid}');");
            }
            else
            {
                fio.WriteString($"LMObjects[objindex++] = LMGoogleMap({strBaseParam});");
            }
            if(Map.GenerateControls) fio.WriteString($"BindAddressControl('{userid}');");
            // The doubled braces become literal braces in the script. The handler toggles
            // visibility, then fires a Google Maps "resize" event on the element.
            fio.WriteString($"document.getElementById('{userid}').ToggleVisibleState = function(e){{ToggleElementVisibleState.call(this, e);google.maps.event.trigger(document.getElementById('{ userid }'), \"resize\");}};");
            return true;
        }

        public string GetResourceString(string stringName)
        {
            // ResourceManager.GetString returns null for a name that is not in the resources.
            return m_resourceManager.GetString(stringName);
        }

        public string GetLanguageCode()
        {
            // Uses the current page's WebResLang when the page object is a CLMPage. Otherwise it
            // takes the application language up to the first '-', so "en-US" gives "en" and "en"
            // stays "en".
            m_kernel.GetObjectFromName(m_kernel.GetPageObjectName(), out var pageObject);
            var page = pageObject as CLMPage;
            if (page != null) return page.WebResLang;
            m_kernel.GetAppliactionLanguage(out string language);
            var split = language.Split('-');
            return split[0];
        }
        #endregion

        #region Interface Edit
        public override string GetPresetName()
        {
            return ("GoogleMap");
        }

        public override object GetPropertyClass()
        {
            // Null until Init has created it.
            return m_netcomclass;
        }

        public override string GetInfo()
        {
           // Returns an empty string when there is no map or no destination.
           return Map != null && Map.DestinationLocation != null ? Map.DestinationLocation.Address : string.Empty;
        }

        public override void ShowTabElement(TabPage tab)
        {
            TabGoogleMap m = null;
            // One tab control is cached per dll name. The first call builds and initialises it,
            // and later calls rebind the same instance to this element through Reset.
            if (!m_tabelems.ContainsKey(m_objectwrp.dllname))
            {
                m = new TabGoogleMap(this, m_objectwrp);
                m.BackColor = Color.FromKnownColor(KnownColor.Control);
                m.ForeColor = Color.FromKnownColor(KnownColor.WindowText);
                m.Dock = DockStyle.Fill;
                m.Init();
                m_tabelems.Add(m_objectwrp.dllname, m);
            }
            else
            {
                m = (TabGoogleMap)m_tabelems[m_objectwrp.dllname];
                m.Reset(this, m_objectwrp);
            }
            tab.Controls.Add(m);
        }

        public override void SetTabOptions(dynamic tab)
        {
            tab.Init(m_objectwrp, "GoogleMap");
            tab.Visible = true;
        }

        public override void CopyFrom(CLMManageObject obj)
        {
            // If obj is not an OBJGoogleMap, other is null and the next line throws
            // NullReferenceException.
            OBJGoogleMap other = obj as OBJGoogleMap;

            // The JSON round trip gives this element its own Map copy, so later edits do not reach
            // the source. The preview bitmap, in contrast, is the same instance in both elements.
            var serialized = JsonConvert.SerializeObject(other.Map);
            Map = JsonConvert.DeserializeObject<Map>(serialized);
            m_bmpMap = other.m_bmpMap;
            m_directions = other.m_directions;
        }

        public override void GetDefaultWH(ref int w, ref int h)
        {
            // The default size is 486 by 396 on desktop and 245 by 200 in mobile layouts.
            if (!LMWebCreatorCommon.Context.CoreCtx.IsMobile)
            {
                w = 486;
                h = 396;
            }
            else
            {
                w = 245;
                h = 200;
            }
        }

        public override void SetTabPosition(dynamic tab)
        {
            tab.InitTP(m_objectwrp, true, true, true, false, false, true, true, true, true);
            tab.Visible = true;
        }
        #endregion

        #region Google Map Functions

        public void GenerateImage()
        {
            // The path is in the kernel's temp folder and is named page_object_draw.html: page
            // "index.htm" and object "map1" give "index_map1_draw.html".
            var path =  Path.Combine(m_kernel.SetupjQTempDir(), Path.GetFileNameWithoutExtension(m_kernel.GetCurrentPageFilename()) + "_" + this.ObjectName + "_draw.html");

            var poly = new Dictionary<string, dynamic>();
            var activity = new List<dynamic>();

            if (Map.SourceLocation != null)
                activity.Add(new {Address = Map.SourceLocation.Address, Latitude = Map.SourceLocation.Latitude, Longitude = Map.SourceLocation.Longitude});
            if (Map.DestinationLocation != null)
                activity.Add(new { Address = Map.DestinationLocation.Address, Latitude = Map.DestinationLocation.Latitude, Longitude = Map.DestinationLocation.Longitude });
            var center = new string[0];
            if (Map.CenterPosition != null)
                center = new[] { Map.CenterPosition.Latitude, Map.CenterPosition.Longitude };
            m_draw_htmlfilename = path;
        }

        /// <summary>
        /// Rebuilds the preview from the current settings, then asks the host to redraw.
        /// </summary>
        public void ReGenerate()
        {
            GenerateImage();
            // Invalidate asks the host to repaint, which calls Draw again with the current bitmap
            // or thumbnail.
            m_objectwrp.Invalidate();
        }

        private void m_webClient_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            // A cancelled download changes nothing. An error only shows its message, and the
            // current preview stays.
            if (e.Cancelled) return;
            if (e.Error != null)
            {
                Interaction.MsgBox(e.Error.Message, MsgBoxStyle.OkOnly);
            }
            else
            {
                m_downloads += 1;
                MemoryStream ms = new MemoryStream(e.Result);
                if (m_bmpMap != null)
                {
                    // The old preview is disposed before the new one is assigned.
                    m_bmpMap.Dispose();
                    m_bmpMap = null;
                }
                // The copy keeps no link to the stream, which is closed below.
                using (Bitmap downloaded = new Bitmap(ms))
                {
                    m_bmpMap = new Bitmap(downloaded);
                }
                ms.Close();
                ms.Dispose();
                try
                {
                    // Exceptions from the repaint request are swallowed, so the new bitmap and
                    // count stay in place.
                    m_objectwrp.Invalidate();
                }
                catch
                {
                }
            }
        }
        #endregion

        #region Api Prog

        /// <summary>
        /// Applies "adresse1", "adresse2", "streetView" and "controlsEnabled" from the property
        /// bag; a missing key is skipped. An empty "adresse2" removes the source location, and an
        /// address for a missing location creates it. An exception stops the remaining keys from
        /// being applied.
        /// </summary>
        protected override void ApplyPropertyBagToObject(ref JsonData jsonDataContent)
        {
            // Base properties are applied before the map keys.
            base.ApplyPropertyBagToObject(ref jsonDataContent);
            try
            {
                if (jsonDataContent.ContainsKey("adresse1") && (jsonDataContent["adresse1"]) != null)
                {
                    // Map must already exist. If it is null, the exception is swallowed and none
                    // of these keys take effect.
                    if (Map.DestinationLocation == null) Map.DestinationLocation = new Location();
                    Map.DestinationLocation.Address = (jsonDataContent["adresse1"]).ToString();
                }
                if (jsonDataContent.ContainsKey("adresse2") && (jsonDataContent["adresse2"]) != null)
                {
                    // The value is compared as text, so only an empty string clears the source.
                    // Any other text creates or updates it.
                    if ((jsonDataContent["adresse2"]).ToString() == "") Map.SourceLocation = null;
                    else
                    {
                        if (Map.SourceLocation == null) Map.SourceLocation = new Location();
                        Map.SourceLocation.Address = (jsonDataContent["adresse2"]).ToString();
                    }
                }
                if (jsonDataContent.ContainsKey("streetView") && (jsonDataContent["streetView"] != null))
                {
                    // bool.Parse takes only "true" or "false", in any case. For example, "yes"
                    // throws, and controlsEnabled is then not applied.
                    Map.EnableStreetView = bool.Parse((jsonDataContent["streetView"]).ToString());
                }
                if (jsonDataContent.ContainsKey("controlsEnabled") && (jsonDataContent["controlsEnabled"] != null))
                {
                    // The ExportToDHTML output reads this flag to decide whether
                    // BindAddressControl is emitted.
                    Map.GenerateControls = bool.Parse((jsonDataContent["controlsEnabled"]).ToString());
                }
            }
            catch (Exception) { 
            
            }

        }

        #endregion
    }
}
