/*
 * Holds the kiosk's settings as Setting rows in one in-memory list, guarded by a single lock. It
 * moves them between that list, the repository's Settings table and an XML file. GetValue and
 * SetValue touch memory only. SaveToDB pushes to the database and may raise SettingsUpdated, and
 * LoadFromDB replaces the list. Typed setters write text with the invariant culture, and typed
 * getters parse it back the same way, falling back to a default.
 */
using DataModel;
using DataModel.Repositories;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Service.Configuration
{
    /// <summary>
    /// The kiosk settings, kept in memory as <see cref="SettingItems"/> and persisted through the
    /// repository's Settings table.
    /// </summary>
    public class ServiceConfiguration : IConfigurationService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IEquipmentRepository repository;
        /// <summary>
        /// Guards lookups and changes in SettingItems. LoadFromDB swaps the whole list under it, so
        /// each lookup sees either the old list or the new one.
        /// </summary>
        private readonly object settingsLock = new object();

        /// <summary>
        /// Raised synchronously on the saving thread, after the repository call and outside the
        /// lock, unless the caller passes false.
        /// </summary>
        public event EventHandler SettingsUpdated;

        public List<Setting> SettingItems { get; private set; }

        public ServiceConfiguration(IEquipmentRepository repository)
        {
            this.repository = repository;
            SettingItems = new List<Setting>();
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetEpochTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        #region Load and save
        /// <summary>
        /// Replaces the settings in memory with those stored in the database.
        /// </summary>
        public void LoadFromDB()
        {
            var settings = repository.GetAllSettings();
            // A null result keeps the current settings. An empty list replaces them, so every
            // lookup then misses.
            if (settings != null)
            {
                lock (settingsLock)
                {
                    SettingItems = settings;
                }
            }
        }

        /// <summary>
        /// Merges the settings of an XML file, as <see cref="SaveToFile"/> writes it, into memory.
        /// </summary>
        public void LoadFromFile(string filename)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(List<Setting>));
                using (XmlReader reader = XmlReader.Create(filename, new XmlReaderSettings() { IgnoreComments = true }))
                {
                    foreach (var setting in (List<Setting>)serializer.Deserialize(reader))
                    {
                        // Each entry goes through Set, so an existing setting is updated and a new
                        // one is added. Settings missing from the file stay as they were.
                        Set(setting.Name, setting.Value).LocalOnly = setting.LocalOnly;
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing or malformed file is only logged. Entries merged before the failure
                // remain, and nothing reaches the database.
                logger.Error(ex, "An unhandled exception has occurred while attempting to Load " + filename + " file");
            }
        }

        /// <summary>
        /// Writes the settings in memory to Configuration.xml in the current directory.
        /// </summary>
        public void SaveToFile()
        {
            try
            {
                var serializer = new XmlSerializer(typeof(List<Setting>));
                using (XmlWriter writer = XmlWriter.Create("Configuration.xml", new XmlWriterSettings() { Indent = true }))
                {
                    lock (settingsLock)
                    {
                        serializer.Serialize(writer, SettingItems);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while attempting to save Kiosk Configuration to file");
            }
        }

        /// <summary>
        /// Stores every setting in memory in the database.
        /// </summary>
        public void SaveToDB(bool settingsUpdatedEvent = true)
        {
            List<Setting> settings;
            lock (settingsLock)
            {
                // The copy is taken under the lock so that the repository call runs without
                // holding it. The Setting objects are shared, not copied.
                settings = SettingItems.ToList();
            }
            repository.UpdateSettings(settings);
            if (settingsUpdatedEvent)
            {
                SettingsUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets one setting in memory and stores it in the database.
        /// </summary>
        public void SaveToDB(string settingName, string newValue, bool localOnly = false, bool settingsUpdatedEvent = true)
        {
            var setting = Set(settingName, newValue);
            setting.LocalOnly = localOnly;
            repository.UpsertSetting(new Setting { Name = setting.Name, Value = setting.Value, LocalOnly = setting.LocalOnly });
            if (settingsUpdatedEvent)
            {
                SettingsUpdated?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Gets
        public string GetValue(string name)
        {
            lock (settingsLock)
            {
                // Exact, case-sensitive match on the name; null when no setting has it.
                return SettingItems.Where(x => x.Name == name).FirstOrDefault()?.Value;
            }
        }

        public bool GetValue(string name, bool defaultValue = false)
        {
            // bool.TryParse ignores case, so the "True" or "False" written by SetValue(bool) reads
            // back. An unset or unparsable value gives defaultValue.
            return bool.TryParse(GetValue(name), out bool value) ? value : defaultValue;
        }

        public int GetValue(string name, int defaultValue = 0)
        {
            // NumberStyles.Integer allows no group separators, so "1,234" fails and gives
            // defaultValue.
            return int.TryParse(GetValue(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        public decimal GetValue(string name, decimal defaultValue = 0)
        {
            // Under the invariant culture, NumberStyles.Number takes "1,234.5" as 1234.5.
            return decimal.TryParse(GetValue(name), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value) ? value : defaultValue;
        }

        /// <summary>
        /// Reads an enum setting by its member's name; an unset value, a number or a name the enum
        /// lacks gives the default.
        /// </summary>
        public TEnum GetValue<TEnum>(string name, TEnum defaultValue = default(TEnum))
        {
            string value = GetValue(name)?.Trim();
            // Enum.TryParse would accept any number, so text starting with a digit or '-' is
            // refused first. For example, " red " trims and parses case-insensitively, while "2"
            // gives the default even when 2 is a member. A non-enum TEnum always gets the default.
            if (typeof(TEnum).IsEnum && !string.IsNullOrEmpty(value) && !char.IsDigit(value[0]) && value[0] != '-'
                && Enum.TryParse(typeof(TEnum), value, true, out object parsed) && Enum.IsDefined(typeof(TEnum), parsed))
            {
                return (TEnum)parsed;
            }
            return defaultValue;
        }
        #endregion

        #region Sets
        public void SetValue(string name, string newValue)
        {
            Set(name, newValue);
        }

        public void SetValue(string name, bool newValue)
        {
            Set(name, newValue.ToString());
        }

        public void SetValue(string name, int newValue)
        {
            Set(name, newValue.ToString(CultureInfo.InvariantCulture));
        }

        public void SetValue(string name, decimal newValue)
        {
            Set(name, newValue.ToString(CultureInfo.InvariantCulture));
        }

        public void SetValue<TEnum>(string name, TEnum newValue)
        {
            // A value with no named member is written as its number, which GetValue<TEnum> then
            // refuses.
            Set(name, newValue.ToString());
        }

        /// <summary>
        /// Sets the value of the named setting in memory, adding the setting when it is new.
        /// </summary>
        private Setting Set(string name, string newValue)
        {
            lock (settingsLock)
            {
                var setting = SettingItems.Where(x => x.Name == name).FirstOrDefault();
                if (setting == null)
                {
                    setting = new Setting { Name = name };
                    SettingItems.Add(setting);
                }
                // A new setting starts with a null Value, so Set(name, null) adds it without
                // setting LastModified. Storing the same value again also leaves the timestamp
                // alone.
                if (setting.Value != newValue)
                {
                    setting.Value = newValue;
                    setting.LastModified = DateTime.Now;
                }
                // The live entry from the list is returned, and callers set its LocalOnly on this
                // same object.
                return setting;
            }
        }
        #endregion
    }
}
