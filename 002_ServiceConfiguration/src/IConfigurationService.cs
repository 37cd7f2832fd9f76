/*
 * Declares a settings service that loads a list of Setting items from a database or a file and
 * saves them back. It reads or writes single values by string name, with typed overloads for bool,
 * int, decimal and enum values. A SettingsUpdated event signals changes, and both SaveToDB
 * overloads raise it by default.
 */
using DataModel;
using Service.Configuration.Enums;
using System.Collections.Generic;

namespace Service.Configuration
{
    public interface IConfigurationService
    {
        event System.EventHandler SettingsUpdated;

        List<Setting> SettingItems { get; }

        void LoadFromDB();

        void LoadFromFile(string filename);

        void SaveToFile();

        void SaveToDB(bool settingsUpdatedEvent = true);

        void SaveToDB(string settingName, string newValue, bool localOnly = false, bool settingsUpdatedEvent = true);

        //GETS
        string GetValue(string name);

        bool GetValue(string name, bool defaultValue = false);

        int GetValue(string name, int defaultValue = 0);

        decimal GetValue(string name, decimal defaultValue = 0);

        /// <summary>
        /// default(TEnum) is the enum's zero member, which is None for most of the uiTypes enums.
        /// </summary>
        TEnum GetValue<TEnum>(string name, TEnum defaultValue = default(TEnum));

        //SETS
        void SetValue(string name, string newValue);

        void SetValue(string name, bool newValue);

        void SetValue(string name, int newValue);

        void SetValue(string name, decimal newValue);

        void SetValue<TEnum>(string name, TEnum newValue);
    }
}
