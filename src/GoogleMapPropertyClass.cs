/*
 * Exposes a map element's settings to a property grid. The four link and event properties are
 * hidden from browsing and only return the base values. The constructor passes the editor object
 * to the base class and keeps the element's manager object.
 */
using System.ComponentModel;
using System.Windows.Forms;
using LMHypKernelWrp11;
using LMWebCreatorKernelRes11;

namespace LMGoogleMap
{
    public partial class GoogleMapPropertyClass: LMWebCreatorKernelRes11.ClassBasePropertiesObject
    {
        private OBJGoogleMap m_googlemap;

        /// <summary>
        /// Browsable(false) keeps this property out of a PropertyGrid, while code can still read
        /// the base value.
        /// </summary>
        [Browsable(false)]
        public CLink Link
        {
            get
            {
                return base.Link; 
            }
        }

        [Browsable(false)]
        public string ToolTip
        {
            get
            {
                return base.ToolTip;
            }
        }

        [Browsable(false)]
        public string RollOver
        {
            get
            {
                return base.RollOver;
            }
        }

        [Browsable(false)]
        public string Event_Action
        {
            get
            {
                return base.Event_Action; 
            }
        }

        public GoogleMapPropertyClass(CLMObject objet, KernelManageObject.CLMManageObject manobjet)
        {        
            object baseObjet = objet;
            // The base class takes the object by reference, so it is passed as object.
            base.SetObjectBase(ref baseObjet);
            // Throws InvalidCastException if the manager object passed in is not an OBJGoogleMap.
            m_googlemap = (OBJGoogleMap)manobjet;
        }
    }
}
