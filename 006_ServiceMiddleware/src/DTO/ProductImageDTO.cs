using System;

namespace Service.Middleware
{
    /// <summary>
    /// A product's image, as GET api/productImages/{name} lists them and GET
    /// api/productimage/{name} returns one with its Data.
    /// </summary>
    public class ProductImageDTO
    {
        public string ProductCode { get; set; }
        /// <summary>
        /// A DataModel.ImageTypes name.
        /// </summary>
        public string ImageType { get; set; }
        public string MimeType { get; set; }
        public DateTime LastUpdated { get; set; }
        public byte[] Data { get; set; }
    }
}
