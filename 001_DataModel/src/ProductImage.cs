using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace DataModel
{
    public class ProductImage
    {
        /// <summary>
        /// ProductCode links images to Product.Code by value, not by Product.Id.
        /// </summary>
        public int Id { get; set; }
        public string ProductCode { get; set; }
        public string MimeType { get; set; }
        /// <summary>
        /// Stored as a string rather than a Guid type, so comparisons are ordinal text matches.
        /// </summary>
        public string DataFileId { get; set; } //Guid reference to multi purpose datafile table.
        public DataFile DataFile { get; set; }
        public string ImageType { get; set; } //from imagetypes enum
        public DateTime LastUpdated { get; set; }
    }
}
