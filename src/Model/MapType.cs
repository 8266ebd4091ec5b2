/*
 * Two map kinds, SimpleMap and Direction, selectable through Map.Type.
 */
namespace LMGoogleMap.Model
{
    public enum MapType
    {
        SimpleMap,
        Direction,
    }
}
