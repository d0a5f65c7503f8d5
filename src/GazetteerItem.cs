namespace DiversityGazetteer
{
    /// <summary>
    /// A name of a place as the lists of the main window hold it in their items' DataContext
    /// </summary>
    public class GazetteerItem
    {
        public int NameID { get; set; }
        public string Name { get; set; }
        public string PlaceType { get; set; }
        public int PlaceID { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string LanguageCode { get; set; }
        /// <summary>
        /// The geometry on the map; an empty object until it is set, since every hit's GeometryData is read
        /// </summary>
        public WpfSamplingPlotPage.GeoObject Geo { get; set; } = new WpfSamplingPlotPage.GeoObject();
    }
}
