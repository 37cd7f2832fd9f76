/*
 * Checks ServiceConfiguration on a TempDatabase: typed reads with a default, saving to and loading
 * from the repository, and writing and reading a file. Each test sets values on the database's own
 * configuration, then either reads them back directly or builds a second ServiceConfiguration over
 * the same repository and loads into it, so only what passed through storage is compared.
 */
using DataModel;
using Service.Configuration;
using Service.Configuration.Enums;
using System.IO;
using Xunit;

namespace Kiosk.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void TypedReadsFallBackToTheDefaultWhenUnsetOrUnparsable()
        {
            using (var db = new TempDatabase())
            {
                var config = db.Services.Configuration;
                config.SetValue("Int", 12);
                config.SetValue("Decimal", 2.5m);
                config.SetValue("Bool", true);
                config.SetValue(SettingNames.DEVICES_BILLVALIDATORREADER, billValidatorTypes.PTI);
                config.SetValue("Text", "abc");
                config.SetValue("Number", "2");

                Assert.Equal(12, config.GetValue("Int", 0));
                Assert.Equal(2.5m, config.GetValue("Decimal", 0m));
                Assert.True(config.GetValue("Bool", false));
                Assert.Equal(billValidatorTypes.PTI, config.GetValue<billValidatorTypes>(SettingNames.DEVICES_BILLVALIDATORREADER));
                // "Text" holds "abc", which parses as no int, decimal, bool or enum, so each of
                // these four reads returns the default it was handed: 7, 1.5, true and
                // MettlerToledo.
                Assert.Equal(7, config.GetValue("Text", 7));
                Assert.Equal(1.5m, config.GetValue("Text", 1.5m));
                Assert.True(config.GetValue("Text", true));
                Assert.Equal(scaleTypes.MettlerToledo, config.GetValue("Text", scaleTypes.MettlerToledo));
                // The stored string "2", read as scaleTypes through the overload with no default,
                // is expected to give scaleTypes.None.
                Assert.Equal(scaleTypes.None, config.GetValue<scaleTypes>("Number"));
                Assert.Equal(3, config.GetValue("Missing", 3));
                Assert.Null(config.GetValue("Missing"));
            }
        }

        [Fact]
        public void SaveToDBStoresWhatLoadFromDBReadsAndRaisesSettingsUpdatedUnlessToldNot()
        {
            using (var db = new TempDatabase())
            {
                var config = db.Services.Configuration;
                int updates = 0;
                // Counts SettingsUpdated raises; the final assertion expects exactly one, from the
                // plain SaveToDB, so the four-argument call with false last raises none.
                config.SettingsUpdated += (s, e) => updates++;

                config.SetValue("Theme", themeTypes.Egov);
                config.SaveToDB();
                config.SaveToDB(SettingNames.MIDDLEWARE_APIKEY, "key", true, false);

                // A second instance over the same repository sees only what reached the database,
                // not the first instance's memory.
                var loaded = new ServiceConfiguration(db.Services.Repository);
                loaded.LoadFromDB();
                Assert.Equal(themeTypes.Egov, loaded.GetValue<themeTypes>("Theme"));
                Assert.Equal("key", loaded.GetValue(SettingNames.MIDDLEWARE_APIKEY));
                // The third argument of the four-argument SaveToDB, true, comes back as LocalOnly
                // after loading.
                Assert.True(loaded.SettingItems.Find(x => x.Name == SettingNames.MIDDLEWARE_APIKEY).LocalOnly);
                Assert.Equal(1, updates);
            }
        }

        [Fact]
        public void SaveToFileWritesWhatLoadFromFileReads()
        {
            using (var db = new TempDatabase())
            {
                var config = db.Services.Configuration;
                config.SetValue("Port", "/dev/ttyS1");
                // Saved only through SaveToDB with LocalOnly set; SaveToFile must still carry both
                // this flag and the in-memory "Port".
                config.SaveToDB("Secret", "s", true, false);
                config.SaveToFile();

                var loaded = new ServiceConfiguration(db.Services.Repository);
                // Preset to another value so the assertion proves LoadFromFile overwrites an
                // existing setting.
                loaded.SetValue("Port", "old");
                loaded.LoadFromFile("Configuration.xml");
                // Removed before the assertions so a failing assertion does not leave the file
                // behind.
                File.Delete("Configuration.xml");
                Assert.Equal("/dev/ttyS1", loaded.GetValue("Port"));
                Assert.True(loaded.SettingItems.Find(x => x.Name == "Secret").LocalOnly);
            }
        }
    }
}
