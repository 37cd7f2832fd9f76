/*
 * Writes a LanguageService's in-memory entries to an indented XML file. It copies each entry's
 * Code, Key and Value into a LanguageFileLanguage and serializes the batch as one LanguageFile.
 * The method returns true on success. Any exception is logged and reported as false, so callers
 * can tell whether the write happened.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Service.Language
{
    public static class LanguageExtension
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static bool SaveToFile(this LanguageService config)
        {
            try
            {
                XmlSerializer Serializer = new XmlSerializer(typeof(LanguageFile));
                LanguageFile languageFile = new LanguageFile();
                List<LanguageFileLanguage> categories = new List<LanguageFileLanguage>();
                foreach (var language in config.LanguageItems)
                {
                    categories.Add(new LanguageFileLanguage
                    {
                        Code = language.Code,
                        Key = language.Key,
                        Value = language.Value,
                    });
                }
                languageFile.Items = categories.ToArray();

                // A relative name, so the file lands in the process's current directory and
                // replaces any earlier Language.xml there.
                var filename = "Language.xml";

                // Disposing the writer flushes and closes the file before true is returned.
                using (XmlWriter writer = XmlWriter.Create(filename, new XmlWriterSettings() { Indent = true }))
                {
                    Serializer.Serialize(writer, languageFile);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while attempting to save Kiosk Configuration to file");
                return false;
            }
        }
    }
}
