using System;

namespace Service.Middleware
{
    /// <summary>
    /// An advertisement, as GET api/advertisements/{name} lists them; its media is fetched by
    /// DataFileGuid.
    /// </summary>
    public class AdvertisementDTO
    {
        public int Id { get; set; }
        /// <summary>
        /// A DataModel.AdvertisementTypes value.
        /// </summary>
        public int PlacementType { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool ScreenSaver { get; set; }
        public bool HomeScreen { get; set; }
        public bool FullScreen { get; set; }
        public bool ShowTitle { get; set; }
        public int? ProductId { get; set; }
        public Guid DataFileGuid { get; set; }
    }
}
