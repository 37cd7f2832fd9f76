using NLog;
using Service.CreditHandler.VolanteD;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Service.CreditHandler.Helpers.Volante
{
    /// <summary>
    /// Writes the Volante requests as XML and reads its responses back.
    /// </summary>
    public static class VolanteExtension
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly XmlSerializer requestSerializer = new XmlSerializer(typeof(request));
        private static readonly XmlSerializer responseSerializer = new XmlSerializer(typeof(response));

        /// <summary>
        /// The request as an XML element, without declaration or namespaces; null members are
        /// left out.
        /// </summary>
        public static string ToXml(this request request)
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            using (var text = new StringWriter())
            {
                using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    requestSerializer.Serialize(writer, request, namespaces);
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// The response read from its XML text, or null when the text is not a response.
        /// </summary>
        public static response FromXml(this string xml)
        {
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (response)responseSerializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Volante response is not readable");
                return null;
            }
        }
    }
}
