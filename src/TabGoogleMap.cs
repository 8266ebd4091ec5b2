/*
 * Property tab that edits the map settings of a page object and previews them in an embedded
 * Chromium browser. The constructor gets the kernel and the application language from the object
 * wrapper. Init, or Reset with another object, fills the controls from m_googlemap.Map and loads
 * the preview. Each edit handler pushes an undo snapshot, changes Map, then calls ShowMap, which
 * rebuilds the preview and iframe paths and reloads the browser. The preview page reports status
 * and distance as JSON in its document title, and each title change restarts a timer whose tick
 * tells the kernel the object changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using LMWebCreatorKernelRes11;
using LMHypKernelWrp11;
using Microsoft.VisualBasic;
using CefSharp.WinForms;
using CefSharp;
using Newtonsoft.Json;

namespace LMGoogleMap
{
    public partial class TabGoogleMap : UserControl
    {
        public CLMObject m_objwrp;
        public OBJGoogleMap m_googlemap;
        public CLMKernel m_kernel;
        /// <summary>
        /// First part of the application language: for "fr-FR", lang is "fr" and slang is "FR".
        /// </summary>
        public String lang;
        public String slang;
        
        public TabGoogleMap(OBJGoogleMap objmanage, CLMObject obj)
        {
            m_googlemap = objmanage;
            m_objwrp = obj;

            Object o;
            m_objwrp.GetKernel(out o);
            m_kernel = o as CLMKernel;
            String l;
            m_kernel.GetAppliactionLanguage(out l);
            // The language must contain a '-': without one, LArray has a single element and
            // reading index 1 makes the constructor throw.
            String[] LArray = l.Split('-');
            lang = LArray[0];
            slang = LArray[1];

            InitializeComponent();

            // The name and alt panel stays visible only in the mobile context.
            if (!LMWebCreatorCommon.Context.CoreCtx.IsMobile)
            {
                PanelName.Visible = false;
            }

            // Runs after InitializeComponent so that every control it walks already exists.
            VBHelpers.LMInitControls(Controls);
        }

        #region Méthodes liés au onglets

        #region CEFSharp

        /// <summary>
        /// Created in InitializeComponent and disposed first in Dispose, before the designer
        /// components.
        /// </summary>
        ChromiumWebBrowser MapPreviewWebBrowser;

        /// <summary>
        /// Clean up any resources being used.
        /// Ensure that the ChromiumWebBrowser is properly disposed
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (MapPreviewWebBrowser != null)
                {
                    // Exceptions while disposing the browser are swallowed so that base disposal
                    // still runs; setting the field to null makes a second Dispose call skip it.
                    try
                    {
                        MapPreviewWebBrowser.Dispose();
                        MapPreviewWebBrowser = null;
                    }
                    catch { }
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TabGoogleMap));
            this.Address1Label = new System.Windows.Forms.Label();
            this.MapPreviewPanel = new System.Windows.Forms.Panel();
            this.MapPreviewWebBrowser = new CefSharp.WinForms.ChromiumWebBrowser();
            this.ImageUtilList = new System.Windows.Forms.ImageList(this.components);
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.InputsPanel = new System.Windows.Forms.Panel();
            this.ShowControlsCheckBox = new System.Windows.Forms.CheckBox();
            this.DirectionGroupBox = new System.Windows.Forms.GroupBox();
            this.DistanceLabel = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.AddressDirection1TextBox = new System.Windows.Forms.TextBox();
            this.AddressDirection2TextBox = new System.Windows.Forms.TextBox();
            this.MapTypeLabel = new System.Windows.Forms.Label();
            this.EnableStreetViewCheckBox = new System.Windows.Forms.CheckBox();
            this.MapTypeDropDownList = new System.Windows.Forms.ComboBox();
            this.Address1TextBox = new System.Windows.Forms.TextBox();
            this.PanelName = new System.Windows.Forms.Panel();
            this.UcManageNameAndAlt1 = new LMWebCreatorKernelRes11.UCManageNameAndAlt();
            this.Timer = new System.Windows.Forms.Timer(this.components);
            this.MapPreviewPanel.SuspendLayout();
            this.InputsPanel.SuspendLayout();
            this.DirectionGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.PanelName.SuspendLayout();
            this.SuspendLayout();
            // 
            // Address1Label
            // 
            resources.ApplyResources(this.Address1Label, "Address1Label");
            this.Address1Label.Name = "Address1Label";
            this.ToolTip1.SetToolTip(this.Address1Label, resources.GetString("Address1Label.ToolTip"));
            // 
            // MapPreviewPanel
            // 
            resources.ApplyResources(this.MapPreviewPanel, "MapPreviewPanel");
            this.MapPreviewPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.MapPreviewPanel.Controls.Add(this.MapPreviewWebBrowser);
            this.MapPreviewPanel.Name = "MapPreviewPanel";
            this.ToolTip1.SetToolTip(this.MapPreviewPanel, resources.GetString("MapPreviewPanel.ToolTip"));
            // 
            // MapPreviewWebBrowser
            // 
            resources.ApplyResources(this.MapPreviewWebBrowser, "MapPreviewWebBrowser");
            this.MapPreviewWebBrowser.ActivateBrowserOnCreation = false;
            this.MapPreviewWebBrowser.Name = "MapPreviewWebBrowser";
            this.ToolTip1.SetToolTip(this.MapPreviewWebBrowser, resources.GetString("MapPreviewWebBrowser.ToolTip"));
            // 
            // ImageUtilList
            // 
            this.ImageUtilList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageUtilList.ImageStream")));
            this.ImageUtilList.TransparentColor = System.Drawing.Color.Fuchsia;
            this.ImageUtilList.Images.SetKeyName(0, "");
            this.ImageUtilList.Images.SetKeyName(1, "");
            this.ImageUtilList.Images.SetKeyName(2, "");
            this.ImageUtilList.Images.SetKeyName(3, "");
            this.ImageUtilList.Images.SetKeyName(4, "");
            this.ImageUtilList.Images.SetKeyName(5, "");
            // 
            // InputsPanel
            // 
            resources.ApplyResources(this.InputsPanel, "InputsPanel");
            this.InputsPanel.Controls.Add(this.ShowControlsCheckBox);
            this.InputsPanel.Controls.Add(this.DirectionGroupBox);
            this.InputsPanel.Controls.Add(this.MapTypeLabel);
            this.InputsPanel.Controls.Add(this.EnableStreetViewCheckBox);
            this.InputsPanel.Controls.Add(this.MapTypeDropDownList);
            this.InputsPanel.Controls.Add(this.Address1TextBox);
            this.InputsPanel.Controls.Add(this.Address1Label);
            this.InputsPanel.Name = "InputsPanel";
            this.ToolTip1.SetToolTip(this.InputsPanel, resources.GetString("InputsPanel.ToolTip"));
            // 
            // ShowControlsCheckBox
            // 
            resources.ApplyResources(this.ShowControlsCheckBox, "ShowControlsCheckBox");
            this.ShowControlsCheckBox.Name = "ShowControlsCheckBox";
            this.ToolTip1.SetToolTip(this.ShowControlsCheckBox, resources.GetString("ShowControlsCheckBox.ToolTip"));
            this.ShowControlsCheckBox.UseVisualStyleBackColor = true;
            this.ShowControlsCheckBox.CheckedChanged += new System.EventHandler(this.ShowControlsCheckBox_CheckedChanged);
            // 
            // DirectionGroupBox
            // 
            resources.ApplyResources(this.DirectionGroupBox, "DirectionGroupBox");
            this.DirectionGroupBox.Controls.Add(this.DistanceLabel);
            this.DirectionGroupBox.Controls.Add(this.pictureBox2);
            this.DirectionGroupBox.Controls.Add(this.pictureBox1);
            this.DirectionGroupBox.Controls.Add(this.AddressDirection1TextBox);
            this.DirectionGroupBox.Controls.Add(this.AddressDirection2TextBox);
            this.DirectionGroupBox.Name = "DirectionGroupBox";
            this.DirectionGroupBox.TabStop = false;
            this.ToolTip1.SetToolTip(this.DirectionGroupBox, resources.GetString("DirectionGroupBox.ToolTip"));
            // 
            // DistanceLabel
            // 
            resources.ApplyResources(this.DistanceLabel, "DistanceLabel");
            this.DistanceLabel.Name = "DistanceLabel";
            this.ToolTip1.SetToolTip(this.DistanceLabel, resources.GetString("DistanceLabel.ToolTip"));
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            this.ToolTip1.SetToolTip(this.pictureBox2, resources.GetString("pictureBox2.ToolTip"));
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.ToolTip1.SetToolTip(this.pictureBox1, resources.GetString("pictureBox1.ToolTip"));
            // 
            // AddressDirection1TextBox
            // 
            resources.ApplyResources(this.AddressDirection1TextBox, "AddressDirection1TextBox");
            this.AddressDirection1TextBox.Name = "AddressDirection1TextBox";
            this.ToolTip1.SetToolTip(this.AddressDirection1TextBox, resources.GetString("AddressDirection1TextBox.ToolTip"));
            this.AddressDirection1TextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SourceAddressTextBox_KeyUp);
            this.AddressDirection1TextBox.Leave += new System.EventHandler(this.SourceAddressTextBox_LostFocus);
            // 
            // AddressDirection2TextBox
            // 
            resources.ApplyResources(this.AddressDirection2TextBox, "AddressDirection2TextBox");
            this.AddressDirection2TextBox.Name = "AddressDirection2TextBox";
            this.ToolTip1.SetToolTip(this.AddressDirection2TextBox, resources.GetString("AddressDirection2TextBox.ToolTip"));
            this.AddressDirection2TextBox.TextChanged += new System.EventHandler(this.AddressDirection2TextBox_TextChanged);
            this.AddressDirection2TextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DestinationAddressTextBox_KeyUp);
            this.AddressDirection2TextBox.Leave += new System.EventHandler(this.DestinationAddressTextBox_LostFocus);
            // 
            // MapTypeLabel
            // 
            resources.ApplyResources(this.MapTypeLabel, "MapTypeLabel");
            this.MapTypeLabel.Name = "MapTypeLabel";
            this.ToolTip1.SetToolTip(this.MapTypeLabel, resources.GetString("MapTypeLabel.ToolTip"));
            // 
            // EnableStreetViewCheckBox
            // 
            resources.ApplyResources(this.EnableStreetViewCheckBox, "EnableStreetViewCheckBox");
            this.EnableStreetViewCheckBox.Name = "EnableStreetViewCheckBox";
            this.ToolTip1.SetToolTip(this.EnableStreetViewCheckBox, resources.GetString("EnableStreetViewCheckBox.ToolTip"));
            this.EnableStreetViewCheckBox.UseVisualStyleBackColor = true;
            this.EnableStreetViewCheckBox.CheckedChanged += new System.EventHandler(this.EnableStreetViewCheckBox_CheckedChanged);
            // 
            // MapTypeDropDownList
            // 
            resources.ApplyResources(this.MapTypeDropDownList, "MapTypeDropDownList");
            this.MapTypeDropDownList.DisplayMember = "Default Map";
            this.MapTypeDropDownList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MapTypeDropDownList.FormattingEnabled = true;
            this.MapTypeDropDownList.Items.AddRange(new object[] {
            resources.GetString("MapTypeDropDownList.Items"),
            resources.GetString("MapTypeDropDownList.Items1")});
            this.MapTypeDropDownList.Name = "MapTypeDropDownList";
            this.ToolTip1.SetToolTip(this.MapTypeDropDownList, resources.GetString("MapTypeDropDownList.ToolTip"));
            this.MapTypeDropDownList.SelectedIndexChanged += new System.EventHandler(this.MapTypeDropDownList_SelectedIndexChanged);
            // 
            // Address1TextBox
            // 
            resources.ApplyResources(this.Address1TextBox, "Address1TextBox");
            this.Address1TextBox.Name = "Address1TextBox";
            this.ToolTip1.SetToolTip(this.Address1TextBox, resources.GetString("Address1TextBox.ToolTip"));
            this.Address1TextBox.TextChanged += new System.EventHandler(this.Address1TextBox_TextChanged);
            this.Address1TextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DestinationAddressTextBox_KeyUp);
            this.Address1TextBox.Leave += new System.EventHandler(this.DestinationAddressTextBox_LostFocus);
            // 
            // PanelName
            // 
            resources.ApplyResources(this.PanelName, "PanelName");
            this.PanelName.Controls.Add(this.UcManageNameAndAlt1);
            this.PanelName.Name = "PanelName";
            this.ToolTip1.SetToolTip(this.PanelName, resources.GetString("PanelName.ToolTip"));
            // 
            // UcManageNameAndAlt1
            // 
            resources.ApplyResources(this.UcManageNameAndAlt1, "UcManageNameAndAlt1");
            this.UcManageNameAndAlt1.Name = "UcManageNameAndAlt1";
            this.ToolTip1.SetToolTip(this.UcManageNameAndAlt1, resources.GetString("UcManageNameAndAlt1.ToolTip"));
            // 
            // Timer
            // 
            this.Timer.Tick += new System.EventHandler(this.Timer_Tick);
            // 
            // TabGoogleMap
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.MapPreviewPanel);
            this.Controls.Add(this.InputsPanel);
            this.Controls.Add(this.PanelName);
            this.Name = "TabGoogleMap";
            this.ToolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.MapPreviewPanel.ResumeLayout(false);
            this.InputsPanel.ResumeLayout(false);
            this.InputsPanel.PerformLayout();
            this.DirectionGroupBox.ResumeLayout(false);
            this.DirectionGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.PanelName.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        internal System.Windows.Forms.Panel InputsPanel;
        internal System.Windows.Forms.Panel PanelName;
        TextBox Address1TextBox;
        /// <summary>
        /// Debounces kernel notification: StartTimerRefresh restarts the countdown and Timer_Tick
        /// stops it before notifying, so a burst of title changes gives a single
        /// ReflectPropertyChange.
        /// </summary>
        Timer Timer;
        CheckBox EnableStreetViewCheckBox;
        ComboBox MapTypeDropDownList;
        Label MapTypeLabel;
        GroupBox DirectionGroupBox;
        TextBox AddressDirection1TextBox;
        PictureBox pictureBox1;
        PictureBox pictureBox2;
        Label DistanceLabel;
        CheckBox ShowControlsCheckBox;
        TextBox AddressDirection2TextBox;
        System.ComponentModel.IContainer components;
        internal System.Windows.Forms.Panel MapPreviewPanel;
        Label Address1Label;
        internal System.Windows.Forms.ImageList ImageUtilList;
        internal System.Windows.Forms.ToolTip ToolTip1;
        internal LMWebCreatorKernelRes11.UCManageNameAndAlt UcManageNameAndAlt1;

        #region Méthodes liés au onglets

        #region Méthodes gérant l'intégration de l'onglet à l'Appli / Hyperpub

        /// <summary>
        /// Besides stopping Init from running twice, this flag makes the type, street view and
        /// controls handlers ignore events raised while FillObjetTab sets the control values.
        /// </summary>
        private bool m_blnInitDone = false;

        public void Init()
        {
            // Ne pas relancer l'Init de l'UI s'il a déjà été fait une fois.
            if (m_blnInitDone) return;

            UcManageNameAndAlt1.Init(m_kernel, m_objwrp, m_googlemap.GetPresetName());

            //Check if some in the values is unset
            FillObjetTab();

            // Set only after FillObjetTab, so filling the controls pushes no undo entries and does
            // not reload the preview a second time.
            m_blnInitDone = true;
        }

        public void Reset(OBJGoogleMap objmanage, CLMObject obj)
        {
            // Clearing the flag makes Init run fully again for the new object; the kernel read in
            // the constructor is kept.
            m_blnInitDone = false;
            m_googlemap = objmanage;
            m_objwrp = obj;
            Init();
        }
        #endregion

        #region Méthodes gérant l'affichage des valeurs

        //Refiil le controle : A faire quand l'objet change 
        void FillObjetTab()
        {
            // A new default map gets a destination chosen from the thread culture, not from the
            // kernel language: "fr-CA" gives Paris, and an unlisted culture such as "en-GB" falls
            // to Washington DC.
            if (m_googlemap.Map == null)
            {
                m_googlemap.Map = new Model.Map();
                switch (System.Threading.Thread.CurrentThread.CurrentCulture.Name)
                {
                    case "de-DE":
                        m_googlemap.Map.DestinationLocation = new Model.Location() { Address = "Berlin, Deutschland" };
                        break;
                    case "es-ES":
                        m_googlemap.Map.DestinationLocation = new Model.Location() { Address = "Madrid, España" };
                        break;
                    case "nl-NL":
                        m_googlemap.Map.DestinationLocation = new Model.Location() { Address = "Amsterdam, Nederland" };
                        break;
                    case "fr-FR":
                    case "fr-CA":
                        m_googlemap.Map.DestinationLocation = new Model.Location() { Address = "Paris, France" };
                        break;
                    default:
                        m_googlemap.Map.DestinationLocation = new Model.Location() { Address = "Washington DC, USA" };
                        break;
                }
            }

            // Removing before adding keeps exactly one subscription when FillObjetTab runs again
            // after Reset.
            MapPreviewWebBrowser.TitleChanged -= new EventHandler<TitleChangedEventArgs>(WebBrowser_DocumentTitleChanged);
            MapPreviewWebBrowser.TitleChanged += new EventHandler<TitleChangedEventArgs>(WebBrowser_DocumentTitleChanged);

            EnableStreetViewCheckBox.Checked = m_googlemap.Map.EnableStreetView;
            ShowControlsCheckBox.Checked = m_googlemap.Map.GenerateControls;
            DirectionGroupBox.Visible = (m_googlemap.Map.Type == Model.MapType.Direction);
            // Relies on the list positions matching the integer values of MapType.
            MapTypeDropDownList.SelectedIndex = (int)m_googlemap.Map.Type;

            // A missing location shows as an empty field.
            AddressDirection1TextBox.Text = (m_googlemap.Map.SourceLocation != null ? m_googlemap.Map.SourceLocation.Address : string.Empty);
            AddressDirection2TextBox.Text = (m_googlemap.Map.DestinationLocation != null ? m_googlemap.Map.DestinationLocation.Address : string.Empty);
            ShowMap();
        }

        /// <summary>
        /// Rebuilds both paths from the current Map and loads the preview URL; any exception is
        /// shown in a message box, and then no new page is loaded.
        /// </summary>
        void ShowMap()
        {
            // get view
            try
            {
                var map = m_googlemap.Map;
                List<object> points = new List<object>();
                if (map.SourceLocation != null)
                {
                    points.Add(new { lat = map.SourceLocation.Latitude, lon = map.SourceLocation.Longitude, Add = map.SourceLocation.Address });
                }
                if (map.DestinationLocation != null)
                {
                    points.Add(new { lat = map.DestinationLocation.Latitude, lon = map.DestinationLocation.Longitude, Add = map.DestinationLocation.Address });
                }
                string[] centerPosition = new string[0];
                if (map.CenterPosition != null)
                    centerPosition = new string[] { map.CenterPosition.Latitude, map.CenterPosition.Longitude };

                String l;
                // Read again from the kernel rather than taken from the lang field; only the part
                // before '-' is passed, for example "de" from "de-DE".
                m_kernel.GetAppliactionLanguage(out l);
                String[] LArray = l.Split('-');

                // The preview is sized to the browser control's current pixels, while the iframe
                // uses the object's w and h, with the full-width flag set only in the mobile
                // context when IsFullWidth is 1.
                m_googlemap.Map.GeneratePreviewPath(LArray[0], MapPreviewWebBrowser.Width, MapPreviewWebBrowser.Height);
                m_googlemap.Map.GenerateIFramePath(LArray[0], m_objwrp.w, m_objwrp.h, LMWebCreatorCommon.Context.CoreCtx.IsMobile && m_objwrp.IsFullWidth == 1);
                // Once the browser has been disposed, the paths are still regenerated but nothing
                // is loaded.
                if (!MapPreviewWebBrowser.IsDisposed)
                {
                    MapPreviewWebBrowser.LoadUrl(m_googlemap.Map.PreviewPath);
                }
                return;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each restart produce at most one notification.
            Timer.Stop();
            m_kernel.ReflectPropertyChange(m_objwrp.objectname);
        }

        public void StartTimerRefresh()
        {
            // Stop then Start restarts the countdown, so calls that come closer together than the
            // interval yield one tick.
            Timer.Stop();
            Timer.Start();
        }
        #region Méthodes gérant les evenements

        /// <summary>
        /// The preview page reports its status as JSON in the document title. Titles that are not
        /// JSON leave jsonData null and only trigger the refresh. The browser raises this on its own
        /// thread, so the handler runs again on the tab's thread.
        /// </summary>
        void WebBrowser_DocumentTitleChanged(object sender, TitleChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler<TitleChangedEventArgs>(WebBrowser_DocumentTitleChanged), sender, e);
                return;
            }
            Dictionary<string, dynamic> jsonData = null;
            try
            {
                jsonData = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(e.Title);
            }
            catch { }
            if (jsonData != null)
            {
                // Both errorCode and distance are read through the indexer, so the page is
                // expected to send both keys. A present code goes to HandleGoogleStatus, where
                // "OK" shows nothing.
                if (jsonData["errorCode"] != null)
                {
                    String v = jsonData["errorCode"];
                    HandleGoogleStatus(v);
                }
                String s = jsonData["distance"];
                DistanceLabel.Text = (String.IsNullOrEmpty(s) ? "" : s);
            }

            // Runs for every title, JSON or not, so any page update eventually notifies the
            // kernel.
            StartTimerRefresh();
        }

        void SourceAddressTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox c = sender as TextBox;
            // Return commits the text as leaving the field would; when focus later leaves, the
            // address already matches, so no second undo entry is pushed.
            if (e.KeyCode == Keys.Return)
            {
                SourceAddressTextBox_LostFocus(sender, null);  //call or LostFocus
            }

            // Escape restores the stored address and puts the caret at its end.
            if (e.KeyCode == Keys.Escape)
            {
                c.Text = (m_googlemap.Map.SourceLocation != null ? m_googlemap.Map.SourceLocation.Address : string.Empty);
                c.SelectionStart = c.Text.Length;
            }
        }

        void SourceAddressTextBox_LostFocus(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            string val = (sender as TextBox).Text;
            // Nothing happens when there is no source and the text is empty, or when the text
            // equals the stored address. For example, a stored "Lyon" with the text "Nice" pushes
            // undo, replaces the location, reloads and notifies.
            if (m_googlemap.Map.SourceLocation != null || !string.IsNullOrEmpty(val))
            {
                if (m_googlemap.Map.SourceLocation == null || m_googlemap.Map.SourceLocation.Address != val)
                {
                    object u = m_objwrp;
                    m_kernel.PushUndoModifyObject(ref u, false);
                    // The new location carries only the address, so its latitude and longitude are
                    // null.
                    m_googlemap.Map.SourceLocation = new Model.Location() { Address = val };
                    ShowMap();
                    m_kernel.ReflectPropertyChange(m_objwrp.objectname);
                }
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Shared by Address1TextBox and AddressDirection2TextBox, which both edit the destination.
        /// </summary>
        void DestinationAddressTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox c = sender as TextBox;
            if (e.KeyCode == Keys.Return)
            {
                DestinationAddressTextBox_LostFocus(sender, null);
            }

            if (e.KeyCode == Keys.Escape)
            {
                c.Text = (m_googlemap.Map.DestinationLocation != null ? m_googlemap.Map.DestinationLocation.Address : string.Empty);
                c.SelectionStart = c.Text.Length;
            }

        }

        void DestinationAddressTextBox_LostFocus(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            string val = (sender as TextBox).Text;
            // Same rules as the source commit, applied to DestinationLocation.
            if (m_googlemap.Map.DestinationLocation != null || !string.IsNullOrEmpty(val))
            {
                if (m_googlemap.Map.DestinationLocation == null || m_googlemap.Map.DestinationLocation.Address != val)
                {
                    object u = m_objwrp;
                    m_kernel.PushUndoModifyObject(ref u, false);
                    m_googlemap.Map.DestinationLocation = new Model.Location() { Address = val };
                    ShowMap();
                    m_kernel.ReflectPropertyChange(m_objwrp.objectname);
                }
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Maps each known status to a resource message of the same name; "OK" shows nothing, and
        /// any other value shows ERROR_DEFAULT.
        /// </summary>
        public void HandleGoogleStatus(string status)
        {
            switch (status)
            {
                case "OK": break;
                case "ZERO_RESULTS":
                    Interaction.MsgBox(m_googlemap.GetResourceString("ZERO_RESULTS"), MsgBoxStyle.Exclamation, "");
                    break;
                case "OVER_QUERY_LIMIT":
                    Interaction.MsgBox(m_googlemap.GetResourceString("OVER_QUERY_LIMIT"), MsgBoxStyle.Exclamation, "");
                    break;
                case "REQUEST_DENIED":
                    Interaction.MsgBox(m_googlemap.GetResourceString("REQUEST_DENIED"), MsgBoxStyle.Exclamation, "");
                    break;
                case "INVALID_REQUEST":
                    Interaction.MsgBox(m_googlemap.GetResourceString("INVALID_REQUEST"), MsgBoxStyle.Exclamation, "");
                    break;
                default:
                    Interaction.MsgBox(m_googlemap.GetResourceString("ERROR_DEFAULT"), MsgBoxStyle.Exclamation, "");
                    break;
            }
        }
        void Address1TextBox_TextChanged(object sender, EventArgs e)
        {
            // The two fields mirror each other, and the inequality test ends the echo: once the
            // texts match, the other TextChanged handler changes nothing.
            if (Address1TextBox.Text != AddressDirection2TextBox.Text)
                AddressDirection2TextBox.Text = Address1TextBox.Text;
        }

        void AddressDirection2TextBox_TextChanged(object sender, EventArgs e)
        {
            if (Address1TextBox.Text != AddressDirection2TextBox.Text)
                Address1TextBox.Text = AddressDirection2TextBox.Text;
        }

        void MapTypeDropDownList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while filling, so setting SelectedIndex in FillObjetTab pushes no undo
            // entry.
            if (!m_blnInitDone) return;

            object u = m_objwrp;
            m_kernel.PushUndoModifyObject(ref u, false);
            var type = (Model.MapType)MapTypeDropDownList.SelectedIndex;
            m_googlemap.Map.Type = type;
            DirectionGroupBox.Visible = (type == Model.MapType.Direction);
            // Switching to SimpleMap drops the source, so returning to Direction shows an empty
            // start field.
            if (type == Model.MapType.SimpleMap)
                m_googlemap.Map.SourceLocation = null;
            AddressDirection1TextBox.Text = (m_googlemap.Map.SourceLocation != null ? m_googlemap.Map.SourceLocation.Address : string.Empty);
            AddressDirection2TextBox.Text = (m_googlemap.Map.DestinationLocation != null ? m_googlemap.Map.DestinationLocation.Address : string.Empty);
            // Unlike the address commits, no direct ReflectPropertyChange is made here; the kernel
            // is told only through the timer after a title change.
            ShowMap();
        }

        void EnableStreetViewCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_blnInitDone) return;

            // Undo is pushed before the flag changes, so undo restores the previous street view
            // setting.
            object u = m_objwrp;
            m_kernel.PushUndoModifyObject(ref u, false);
            m_googlemap.Map.EnableStreetView = (sender as CheckBox).Checked;
            ShowMap();
        }

        void ShowControlsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_blnInitDone) return;

            // Same pattern as street view: undo snapshot, set the flag, reload the preview.
            object u = m_objwrp;
            m_kernel.PushUndoModifyObject(ref u, false);
            m_googlemap.Map.GenerateControls = (sender as CheckBox).Checked;
            ShowMap();
        }

        #endregion

        #endregion

        #endregion

        #endregion

    }
}
