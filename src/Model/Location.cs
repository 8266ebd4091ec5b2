/*
 * Holds a place's address with its longitude and latitude, all kept as plain strings.
 */
using LMWebCreatorCommon;
using System.Drawing.Imaging;

namespace LMGoogleMap.Model
{
    public class Location
    {
        public string Address { get; set; }
        public string Longitude { get; set; }
        public string Latitude { get; set; }

    }

}
