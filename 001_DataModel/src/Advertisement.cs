using System;

namespace DataModel
{
    /// <summary>
    /// An advertisement received from the back office. Id is the server's id, so the database does
    /// not generate it; the media lives in the DataFile named by DataFileGuid.
    /// </summary>
    public class Advertisement
    {
        public int Id { get; set; }
        public AdvertisementTypes AdvertisementType { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool ScreenSaver { get; set; }
        public bool HomeScreen { get; set; }
        public bool FullScreen { get; set; }
        public bool ShowTitle { get; set; }
        public string DataFileGuid { get; set; }
        public DataFile DataFile { get; set; }
        public DateTime LastUpdatedUtc { get; set; }
        public int? ProductId { get; set; }
    }
}
