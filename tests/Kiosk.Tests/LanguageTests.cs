/*
 * Two tests cover how language text is loaded and looked up. The first starts the whole service
 * set on a database built from a settings file that sets `MultiLanguage.Default` to Spanish. It
 * then checks the stored setting, the selected language, a Spanish lookup, and that French rows
 * reached the repository. The second builds its own `LanguageService` and loads two XML files
 * before the database rows. It then switches language and theme and checks what `GetValue` returns
 * after each switch.
 */
using DataModel;
using Service.Configuration.Enums;
using Service.Language;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Kiosk.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void TheStartStoresTheSettingsFileAndTheShippedLanguages()
        {
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, "<ArrayOfSetting><Setting><Name>MultiLanguage.Default</Name><Value>Spanish</Value><LocalOnly>false</LocalOnly><LastModified>2020-01-01T00:00:00</LastModified></Setting></ArrayOfSetting>");
            // The temporary settings file is passed to the database, and `Start` reads it from
            // there; the file is deleted only after the `using` block has disposed the database.
            using (var db = new TempDatabase(settings))
            {
                db.Services.Start();
                Assert.Equal("Spanish", db.Services.Repository.GetAllSettings().Find(x => x.Name == SettingNames.MULTILANGUAGE_DEFAULT).Value);
                Assert.Equal(Iso639languages.es_es, db.Services.Language.SelectedLanguage);
                Assert.Equal("COMPLETE EL PAGO EN EL QUIOSCO", db.Services.Language.GetValue("INGENICO_CHECKOUT"));
                Assert.Contains(db.Services.Repository.GetAllLanguages(), x => x.Code == "fr_fr" && x.Key == "INGENICO_CHECKOUT");
                db.Services.Stop();
            }
            File.Delete(settings);
        }

        [Fact]
        public void TheDatabaseWinsOverTheFileAndLookupsFollowTheSelectedLanguageAndTheme()
        {
            using (var db = new TempDatabase())
            {
                db.Services.Repository.AddLanguages(new List<Language> { new Language { Code = "en_us", Key = "INGENICO_CHECKOUT", Value = "pay. at the kiosk" } }, false);
                var language = new LanguageService(Iso639languages.en_us, db.Services.Repository, db.Services.Configuration);
                language.LoadFromFile(Path.Combine("Resources", "Language", "ENG.xml"));
                language.LoadFromFile(Path.Combine("Resources", "Language", "FRA.xml"));
                // The database is loaded last, and the first assertion shows its en_us row
                // replacing the file's text for the same key.
                language.LoadFromDB();

                // The stored text "pay. at the kiosk" comes back in upper case under the default
                // theme.
                Assert.Equal("PAY. AT THE KIOSK", language.GetValue("INGENICO_CHECKOUT"));
                Assert.Equal("SWIPE YOUR CARD OR {0}", language.GetValue("INGENICO_SWIPE_STOREDVALUE"));
                language.ChangeLanguage(Iso639languages.fr_fr);
                Assert.Equal("VEUILLEZ TERMINER LE PAIEMENT SUR LE KIOSQUE", language.GetValue("INGENICO_CHECKOUT"));
                language.ChangeLanguage(Iso639languages.es_es);
                // Only the English and French files and an en_us row were loaded, so a Spanish
                // lookup gives null rather than falling back to another language.
                Assert.Null(language.GetValue("INGENICO_CHECKOUT"));

                db.Services.Configuration.SetValue(SettingNames.THEME, themeTypes.Egov);
                language.ChangeLanguage(Iso639languages.en_us);
                // With the Egov theme, the same stored text comes back with each sentence
                // capitalized instead of in upper case.
                Assert.Equal("Pay. At the kiosk", language.GetValue("INGENICO_CHECKOUT"));
            }
        }
    }
}
