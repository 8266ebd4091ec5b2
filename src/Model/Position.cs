/*
 * Holds a latitude and longitude pair as strings; the two-argument constructor sets both, and the
 * parameterless one leaves both null.
 */
using System.Windows.Forms;
using LMWebCreatorCommon;

namespace LMGoogleMap.Model
{
    public class Position
    {
        public Position()
        {
        }
        public Position(string lat, string lon)
        {
            this.Latitude = lat;
            this.Longitude = lon;
        }

        public string Longitude { get; set; }
        public string Latitude { get; set; }
    }
}
