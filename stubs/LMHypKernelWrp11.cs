// Stand-in for the host program's kernel assembly (LMHypKernelWrp11): the host is not to be had.
// It keeps in memory what the plug-in asks of the kernel and lets the caller see what it was told.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LMHypKernelWrp11
{
    public class CLMKernel
    {
        public string ApplicationLanguage = "en-US";
        public string PageVersion = "10.0.0.0";
        public string PageObjectName = "";
        public string CurrentPageFilename = "";
        public string TempDir = Path.Combine(Path.GetTempPath(), "LMGoogleMap");
        public readonly Dictionary<string, string> ApplicationData = new Dictionary<string, string>();
        public readonly Dictionary<string, object> Objects = new Dictionary<string, object>();
        public readonly List<object> UndoSteps = new List<object>();
        public readonly List<string> ReflectedChanges = new List<string>();

        public double GetCurPageVersion()
        {
            return VersionStringToDouble(PageVersion);
        }

        /// <summary>Each dotted part weighs a thousand times the next, so "9.0.25.3" orders before "9.0.26".</summary>
        public double VersionStringToDouble(string version)
        {
            var parts = version.Split('.').Select(double.Parse).ToArray();
            double value = 0;
            for (int i = 0; i < 4; i++)
                value = value * 1000 + (i < parts.Length ? parts[i] : 0);
            return value;
        }

        public void GetAppliactionLanguage(out string lang)
        {
            lang = ApplicationLanguage;
        }

        public void GetApplicationData(string key, out string value)
        {
            ApplicationData.TryGetValue(key, out value);
            value = value ?? "";
        }

        public void SetApplicationData(string key, string value)
        {
            ApplicationData[key] = value;
        }

        public void GetObjectFromName(string name, out object obj)
        {
            Objects.TryGetValue(name, out obj);
        }

        public string GetPageObjectName()
        {
            return PageObjectName;
        }

        public string SetupjQTempDir()
        {
            Directory.CreateDirectory(TempDir);
            return TempDir;
        }

        public string GetCurrentPageFilename()
        {
            return CurrentPageFilename;
        }

        public void ReflectPropertyChange(string objectName)
        {
            ReflectedChanges.Add(objectName);
        }

        public void PushUndoModifyObject(ref object obj, bool group)
        {
            UndoSteps.Add(obj);
        }
    }

    public class CLMObject
    {
        private readonly CLMKernel m_kernel;
        public string objectname = "";
        public string dllname = "";
        public int w;
        public int h;
        public int IsFullWidth;
        public int floating;
        public int margin_top;
        public int margin_bottom;
        public int margin_left;
        public int margin_right;
        public bool IsCanBeParent = true;

        /// <summary>Raised by Invalidate, for the host's window to repaint the object.</summary>
        public event EventHandler Invalidated;

        public CLMObject(CLMKernel kernel)
        {
            m_kernel = kernel;
        }

        public void GetKernel(out object kernel)
        {
            kernel = m_kernel;
        }

        public void Invalidate()
        {
            Invalidated?.Invoke(this, EventArgs.Empty);
        }
    }
}
