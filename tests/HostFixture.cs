/*
 * Gives each test the host side of one map: a kernel, a wrapper named GoogleMap1 at 486×396 that
 * counts its invalidations, and an element that Start initialises after setting the mobile flag.
 * xUnit builds a new fixture for each test, but Context.CoreCtx and the tab cache are static, so
 * Dispose resets both and the assembly attribute turns off parallel runs. Written captures what an
 * export writes as UTF-8 text; Page turns lines into a readable file for Load.
 */
using System;
using System.IO;
using System.Text;
using KernelManageObject;
using LMHypKernelWrp11;
using LMWebCreatorCommon;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LMGoogleMap.Tests
{
    /// <summary>
    /// Does the host's part for one map object: a kernel, the object wrapper and the element, with
    /// the mobile flag and the shared tab cache reset after each test.
    /// </summary>
    public abstract class HostFixture : IDisposable
    {
        protected readonly CLMKernel Kernel = new CLMKernel();
        protected readonly CLMObject Wrapper;
        protected readonly OBJGoogleMap Element = new OBJGoogleMap();
        protected int Invalidations;

        protected HostFixture()
        {
            Wrapper = new CLMObject(Kernel) { objectname = "GoogleMap1", dllname = "LMGoogleMap", w = 486, h = 396 };
            // Counts every Invalidate the element asks for, for tests to compare.
            Wrapper.Invalidated += (s, e) => Invalidations++;
        }

        protected OBJGoogleMap Start(bool mobile = false)
        {
            // The flag is set before Init because Init reads it to set the wrapper's layout.
            Context.CoreCtx.IsMobile = mobile;
            Element.Init(Wrapper);
            return Element;
        }

        protected static string Written(Action<KernFileIO.KernFileIO> write)
        {
            var stream = new MemoryStream();
            write(new KernFileIO.KernFileIO(stream));
            // The writer is never disposed; the stub flushes after each line, so the bytes are
            // already in the stream.
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        protected static KernFileIO.KernFileIO Page(params string[] lines)
        {
            // Lines are joined with "\n" and no trailing newline; ReadLine still returns the last
            // line.
            return new KernFileIO.KernFileIO(new MemoryStream(Encoding.UTF8.GetBytes(string.Join("\n", lines))));
        }

        public virtual void Dispose()
        {
            Context.CoreCtx.IsMobile = false;
            // Cached tabs are disposed and removed so that the next test builds its own tab.
            foreach (var tab in CLMManageObject.m_tabelems.Values) tab.Dispose();
            CLMManageObject.m_tabelems.Clear();
        }
    }
}
