// Stand-in for the host program's object base class (KernelManageObject): the host is not to be had.
// It declares what the host calls on an element and keeps the base behaviour the element calls.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LitJson;

namespace KernelManageObject
{
    public abstract class CLMManageObject
    {
        /// <summary>The host's object wrapper, handed in by Init.</summary>
        public object m_privateobjectwrp;

        /// <summary>The settings tabs, one per dllname, shared by all objects.</summary>
        public static readonly Dictionary<string, UserControl> m_tabelems = new Dictionary<string, UserControl>();

        public bool SupportsApparition { get; set; }

        public abstract void Init(object objet);
        public abstract string ObjectName { get; }
        public abstract int WantLink();
        public abstract bool WantDefaultMouseEvents();
        public abstract bool Load(KernFileIO.KernFileIO fio);
        public abstract bool Save(KernFileIO.KernFileIO fio);
        public abstract string SetPageMarkerTag();
        public abstract void Draw(Graphics graf, int xi, int yi, int wi, int hi);
        public abstract void DrawThumbnail(Graphics graf, int wi, int hi);
        public abstract bool ExportDHTMLOtherScriptPre(KernFileIO.KernFileIO fio, int zindex, KernFileIO.KernFileIO fiojs);
        public abstract bool ExportDHTMLOtherScriptNext(KernFileIO.KernFileIO fio, int zindex, KernFileIO.KernFileIO fiojs);
        public abstract bool ExportHTMLLayoutObjectPre(KernFileIO.KernFileIO fio, string strFrameStart, string strFrameEnd, string alt, string userid, ref int tab);
        public abstract bool ExportToDHTML(KernFileIO.KernFileIO fio, string userid, string strBaseParam);
        public abstract string GetPresetName();
        public abstract object GetPropertyClass();
        public abstract string GetInfo();
        public abstract void ShowTabElement(TabPage tab);
        public abstract void SetTabOptions(object tab);
        public abstract void SetTabPosition(object tab);
        public abstract void CopyFrom(CLMManageObject obj);
        public abstract void GetDefaultWH(ref int w, ref int h);

        /// <summary>Writes the CSS rule that places the object on the page.</summary>
        public virtual bool ExportCSSObject(KernFileIO.KernFileIO fio, string strCSSObj, string strCSSFrame, string userid, int zindex, bool visible, int x, int y, int w, int h)
        {
            fio.WriteString($"#{userid} {{position:absolute; left:{x}px; top:{y}px; width:{w}px; height:{h}px; z-index:{zindex}; visibility:{(visible ? "visible" : "hidden")}; {strCSSObj}}}");
            if (!string.IsNullOrEmpty(strCSSFrame)) fio.WriteString($"#{userid}Inner {{{strCSSFrame}}}");
            return true;
        }

        /// <summary>The host's scripting entry: hands a property bag in JSON to the object.</summary>
        public void ApplyPropertyBag(string json)
        {
            JsonData data = JsonMapper.ToObject(json);
            ApplyPropertyBagToObject(ref data);
        }

        /// <summary>The host's own properties (position, visibility) are not rebuilt here.</summary>
        protected virtual void ApplyPropertyBagToObject(ref JsonData jsonDataContent)
        {
        }
    }
}
