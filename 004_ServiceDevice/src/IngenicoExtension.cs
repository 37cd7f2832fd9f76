using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using NLog;

namespace Service.Device
{
    /// <summary>
    /// Xml Convert Class : TlvTree
    /// </summary>
    [XmlRoot(ElementName = "tlvtree")]
    public class TlvTree
    {
        /// <summary>
        /// Gets or Sets TlvTree Version in the xml structure
        /// </summary>
        [XmlAttribute("ver")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or Sets TlvTree Root element in the xml structure
        /// </summary>
        [XmlElement("node")]

        public TlvNode TlvNodeRoot { get; set; }
    }

    /// <summary>
    /// Xml Convert Class : TlvNode
    /// </summary>
    public class TlvNode
    {
        /// <summary>
        /// Gets or Sets TlvNode tag attribute on xml
        /// </summary>
        [XmlAttribute("tag")]
        public string Tag { get; set; }

        /// <summary>
        /// Gets or Sets TlvNode list of nodes inside tag
        /// </summary>
        [XmlElement("node")]
        public System.Collections.Generic.List<TlvNode> TlvNodes { get; set; }

        /// <summary>
        /// Gets or Sets TlvNode cdata text that will be contained inside a tag
        /// </summary>
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// IngenicoExtension defines extendedmethods for an Ingenico TlvTree object
    /// </summary>
    public static class IngenicoExtension
    {
        /// <summary>
        /// NLog Logger for File Operations
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Convert To Xml for an Ingenico TlvTree object
        /// </summary>
        /// <param name="tlvTree">the Ingenico TlvTree object to log</param>
        public static string ToXml(this TlvTree tlvTree)
        {
            // The writer is created outside the try so that text written before a failure is still
            // returned. A failure before serialization starts yields an empty string.
            StringWriter sw = new StringWriter();

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(TlvTree));

                XmlWriterSettings xwSetting = new XmlWriterSettings();
                xwSetting.Encoding = null;

                using (XmlWriter writer = XmlWriter.Create(sw, xwSetting))
                {
                    // Writes the XML declaration with standalone="yes" ahead of the tlvtree root.
                    writer.WriteStartDocument(true);
                    serializer.Serialize(writer, tlvTree);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while attempting to save Heartland Portico Response to xml");
            }

            // This method never throws. Failures are logged, and the caller receives the text
            // written so far, which may be partial or empty.
            return sw.ToString();
        }
    }
}
