// Stand-in for the host program's shared resources assembly (LMWebCreatorKernelRes11): the host is
// not to be had. Property-grid base classes, the name and alt control and the control helper.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LMHypKernelWrp11;

namespace LMWebCreatorKernelRes11
{
    public class CLink
    {
    }

    public class ClassBasePropertiesObject
    {
        protected CLMObject m_object;

        public CLink Link { get; set; } = new CLink();
        public string ToolTip { get; set; } = "";
        public string RollOver { get; set; } = "";
        public string Event_Action { get; set; } = "";

        public void SetObjectBase(ref object obj)
        {
            m_object = (CLMObject)obj;
        }
    }

    /// <summary>A property descriptor over the one it is given, for the object's property grid.</summary>
    public class GlobalizedBaseObjectPropertyDescriptor : PropertyDescriptor
    {
        private readonly PropertyDescriptor m_base;
        protected CLMObject m_object;
        protected CLMKernel m_kernel;

        public GlobalizedBaseObjectPropertyDescriptor(ref PropertyDescriptor basePropertyDescriptor, CLMObject obj)
            : base(basePropertyDescriptor)
        {
            m_base = basePropertyDescriptor;
            m_object = obj;
        }

        public override Type ComponentType => m_base.ComponentType;
        public override bool IsReadOnly => m_base.IsReadOnly;
        public override Type PropertyType => m_base.PropertyType;
        public override bool CanResetValue(object component) => m_base.CanResetValue(component);
        public override object GetValue(object component) => m_base.GetValue(component);
        public override void ResetValue(object component) => m_base.ResetValue(component);
        public override void SetValue(object component, object value) => m_base.SetValue(component, value);
        public override bool ShouldSerializeValue(object component) => m_base.ShouldSerializeValue(component);
    }

    /// <summary>The host's name and alt editor: here a box for the object's name.</summary>
    public class UCManageNameAndAlt : UserControl
    {
        private readonly TextBox m_name = new TextBox { Dock = DockStyle.Top };
        private CLMObject m_object;

        public UCManageNameAndAlt()
        {
            Controls.Add(m_name);
            m_name.TextChanged += (s, e) => { if (m_object != null) m_object.objectname = m_name.Text; };
        }

        public void Init(CLMKernel kernel, CLMObject obj, string presetName)
        {
            m_object = null;
            m_name.Text = obj.objectname;
            m_object = obj;
        }
    }

    public static class VBHelpers
    {
        /// <summary>The host gives its controls its own look; the stand-in leaves them as they are.</summary>
        public static void LMInitControls(Control.ControlCollection controls)
        {
        }
    }
}
