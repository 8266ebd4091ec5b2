using System.ComponentModel;
using System.Windows.Forms;

namespace LMGoogleMap
{
	/// <summary>
	/// This part of GoogleMapPropertyClass holds the descriptor that the property grid uses for the
	/// map's members.
	/// </summary>
	public partial class GoogleMapPropertyClass : LMWebCreatorKernelRes11.ClassBasePropertiesObject
	{
		#region Classes

		public class ObjectPropertyDescriptor : LMWebCreatorKernelRes11.GlobalizedBaseObjectPropertyDescriptor
		{
			public ObjectPropertyDescriptor(ref PropertyDescriptor basePropertyDescriptor,
				LMHypKernelWrp11.CLMObject _object) :
				base(ref basePropertyDescriptor, _object)
			{
				m_object = _object;
				// GetKernel fills an object out parameter. The cast below throws if that object is
				// anything other than a CLMKernel.
				m_object.GetKernel(out object kernel);
				m_kernel = (LMHypKernelWrp11.CLMKernel)kernel;
			}

			/// <summary>
			/// This override only returns the base value.
			/// </summary>
			public override bool IsReadOnly
			{
				get { return base.IsReadOnly; }
			}
		}

		#endregion
	}
}
