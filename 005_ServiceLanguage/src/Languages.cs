/*
 * Holds an in-memory table of translated strings keyed by Key plus Code, and resolves keys for the
 * selected language. LoadFromDB merges repository rows into that table. LoadFromFile reads XML
 * language files, adds entries the repository lacks and hands the combined rows back to the
 * repository without touching the table. GetValue formats found text by theme.
 */
using DataModel.Repositories;
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

namespace Service.Language
{
    public interface ILanguageService
    {
        Iso639languages SelectedLanguage { get; }

        void LoadFromDB();

        void LoadFromFile(string filename);

        void LoadFromFile(string[] filenames);

        string GetValue(string keyName);
        void ChangeLanguage(Iso639languages selectedlanguage);
    }

    public class LanguageService : ILanguageService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private IEquipmentRepository repository;
        private IConfigurationService configurationService;

        /// <summary>
        /// Code strings for the three languages, used to filter repository rows by a file's
        /// language tag.
        /// </summary>
        private string ENG = Iso639languages.en_us.ToString();
        private string FRA = Iso639languages.fr_fr.ToString();
        private string SPA = Iso639languages.es_es.ToString();

        /// <summary>
        /// Filled by LoadFromDB and searched by GetValue; LoadFromDB never adds a second entry for
        /// the same Key and Code.
        /// </summary>
        public List<DataModel.Language> LanguageItems { get; set; }
        public Iso639languages SelectedLanguage { get; set; }

        /// <summary>
        /// Starts with an empty table; nothing is loaded until LoadFromDB runs.
        /// </summary>
        public LanguageService(Iso639languages defaultLanugage, IEquipmentRepository repository, IConfigurationService configurationService)
        {
            this.repository = repository;
            this.configurationService = configurationService;
            SelectedLanguage = defaultLanugage;
            LanguageItems = new List<DataModel.Language>();
        }

        /// <summary>
        /// Loads Language file Data from Server Database
        /// </summary>
        public void LoadFromDB()
        {
            try
            {
                // Merges by Key plus Code: unseen pairs are appended and existing ones take the
                // repository's Value, so repeated calls refresh without duplicating. Example: a
                // table entry Hello/en_us/Hi meeting a repository row Hello/en_us/Hello ends with
                // Value Hello. Entries absent from the repository are kept.
                foreach (var language in repository.GetAllLanguages())
                {
                    var temp = LanguageItems
                        .Where(x => x.Key == language.Key && x.Code == language.Code)
                        .FirstOrDefault();
                    if (temp == null)
                    {
                        LanguageItems.Add(language);
                    }
                    else
                    {
                        if (temp.Value != language.Value)
                        {
                            temp.Value = language.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only logged; entries merged before the failure stay in the table.
                logger.Error(ex, "An exception was thrown while attempting to load language from database");
            }
        }

        /// <summary>
        /// Loads Language file Data from from Folder path
        /// </summary>
        /// <param name="files">Names of files</param>
        public void LoadFromFile(string[] files)
        {
            // Each file is handled separately; the single-file overload logs its own failure, so
            // later files still load.
            foreach (var filename in files)
            {
                LoadFromFile(filename);
            }
        }

        /// <summary>
        /// Loads Language file Data from from Folder path
        /// </summary>
        /// <param name="filename">Name of file</param>
        public void LoadFromFile(string filename)
        {
            try
            {
                // A missing file is skipped without logging.
                if (File.Exists(filename))
                {
                    var dbLanguageItems = repository.GetAllLanguages();
                    // Takes three characters at index 19 of the path as the language tag; a path
                    // shorter than 22 characters throws and is logged. Any tag other than ENG, FRA
                    // or SPA leaves the repository rows unfiltered.
                    var lang = filename.Substring(19, 3);
                    switch (lang)
                    {
                        case "ENG":
                            dbLanguageItems = dbLanguageItems.Where(x => x.Code == ENG).ToList();
                            break;

                        case "FRA":
                            dbLanguageItems = dbLanguageItems.Where(x => x.Code == FRA).ToList();
                            break;

                        case "SPA":
                            dbLanguageItems = dbLanguageItems.Where(x => x.Code == SPA).ToList();
                            break;
                    }
                    var Serializer = new XmlSerializer(typeof(LanguageFile));

                    using (XmlReader reader = XmlReader.Create(filename, new XmlReaderSettings() { IgnoreComments = true }))
                    {
                        var languageFile = (LanguageFile)Serializer.Deserialize(reader);

                        // Only Key and Code pairs absent from the filtered rows are added, so file
                        // entries never replace repository values.
                        foreach (var language in languageFile.Items.ToList())
                        {
                            if (!dbLanguageItems.Where(x => x.Code == language.Code && x.Key == language.Key).Any())
                            {
                                dbLanguageItems.Add(new DataModel.Language()
                                {
                                    Code = language.Code,
                                    Key = language.Key,
                                    Value = language.Value
                                });
                            }
                        }
                    }
                    // LanguageItems itself is not updated here.
                    repository.AddLanguages(dbLanguageItems, false);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while attempting to Load " + filename + " file");
            }
        }

        /// <summary>
        /// Method for saving the language file settings to file
        /// </summary>
        public void SaveToFile()
        {
            try
            {
                XmlSerializer Serializer = new XmlSerializer(typeof(LanguageFile));
                LanguageFile languageFile = new LanguageFile();
                List<LanguageFileLanguage> categories = new List<LanguageFileLanguage>();
                foreach (var language in LanguageItems)
                {
                    categories.Add(new LanguageFileLanguage
                    {
                        Key = language.Key,
                        Code = language.Code,
                        Value = language.Value,
                    });
                }
                languageFile.Items = categories.ToArray();

                // Same fixed relative name as the extension method, so each overwrites the other's
                // output.
                var filename = "Language.xml";

                using (XmlWriter writer = XmlWriter.Create(filename, new XmlWriterSettings() { Indent = true }))
                {
                    Serializer.Serialize(writer, languageFile);
                }
            }
            catch (Exception ex)
            {
                // Unlike the extension method, failure is only logged, not reported to the caller.
                logger.Error(ex, "An unhandled exception has occurred while attempting to save Kiosk Configuration to file");
            }
        }

        /// <summary>
        /// Takes the first entry matching the key and the selected language's Code. A null or empty
        /// key, or no match, gives null. Under the Egov theme the text is sentence-cased; otherwise
        /// it is upper-cased with the current culture. Example: please wait. thank you becomes
        /// Please wait. Thank you under Egov and PLEASE WAIT. THANK YOU otherwise.
        /// </summary>
        public string GetValue(string keyName)
        {
            if (!String.IsNullOrEmpty(keyName))
            {
                var value = LanguageItems.Where(x => x.Key == keyName && x.Code == SelectedLanguage.ToString()).FirstOrDefault();
                if (value != null)
                {
                    // The theme is read on every call, so a theme change applies to the next
                    // lookup; Default is passed as the fallback.
                    if (configurationService.GetValue<themeTypes>(SettingNames.THEME, themeTypes.Default) == themeTypes.Egov)
                    {
                        return CapitalizeSentences(value.Value);
                    }
                    return value.Value.ToUpper();
                }
            }
            return null;
        }

        /// <summary>
        /// Lower-cases everything, then upper-cases the first letter of the text and the first
        /// letter after each period, exclamation or question mark, skipping whitespace in between.
        /// Example: HELLO. how ARE you? becomes Hello. How are you?. Names also lose their capitals
        /// unless they start a sentence. Null, empty or blank text is returned unchanged.
        /// </summary>
        private string CapitalizeSentences(string text)
        {
            // Check for empty string.
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }
            text = text.ToLowerInvariant();

            return Regex.Replace(text, @"(^\s*\p{L})|([\.!\?]\s*\p{L})",
                                        m => m.Value.ToUpperInvariant());
        }

        /// <summary>
        /// Only changes which Code GetValue matches; nothing is loaded or reloaded.
        /// </summary>
        public void ChangeLanguage(Iso639languages selectedlanguage)
        {
            SelectedLanguage = selectedlanguage;
        }
    }
}
