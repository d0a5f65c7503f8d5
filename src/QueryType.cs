/*
 * Defines three query kinds, numbered zero to two in declaration order.
 */
namespace DiversityGazetteer
{
    public enum QueryType
    {
        /// <summary>
        /// Zero value, so an unset QueryType means Count.
        /// </summary>
        Count,
        Places,
        PlacesDesc
    }
}
