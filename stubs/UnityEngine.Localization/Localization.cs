// Stand-in for Unity's Localization package: locales with string tables the host fills, the selected locale, localized strings.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier
    {
        public string Code { get; }
        public LocaleIdentifier(string code) { Code = code; }
        public CultureInfo CultureInfo => Code == null ? null : CultureInfo.GetCultureInfo(Code);
    }

    public class Locale
    {
        internal readonly Dictionary<string, StringTable> tables = new Dictionary<string, StringTable>();
        public LocaleIdentifier Identifier { get; }
        public Locale(string code) { Identifier = new LocaleIdentifier(code); } // host-side

        public void AddEntry(string table, string key, string value) // host-side
        {
            if (!tables.TryGetValue(table, out StringTable t)) tables[table] = t = new StringTable();
            t.AddEntry(key, value);
        }
    }

    [Serializable]
    public class LocalizedString
    {
        [SerializeField] string table;
        [SerializeField] string entry;
        public LocalizedString() { }
        public LocalizedString(string table, string entry) { this.table = table; this.entry = entry; } // host-side

        public string GetLocalizedString()
        {
            Locale locale = LocalizationSettings.SelectedLocale;
            if (locale != null && table != null && locale.tables.TryGetValue(table, out StringTable t) && t.TryGetValue(entry, out string value))
                return value;
            return $"No translation found for '{entry}' in {table}";
        }
    }
}

namespace UnityEngine.Localization.Tables
{
    public class StringTable
    {
        readonly Dictionary<string, string> entries = new Dictionary<string, string>();
        public void AddEntry(string key, string value) => entries[key] = value; // host-side
        internal bool TryGetValue(string key, out string value) { value = null; return key != null && entries.TryGetValue(key, out value); }
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
    }

    public sealed class LocalizationSettings
    {
        static readonly LocalizationSettings settings = new LocalizationSettings();
        static LocalesProvider available = new LocalesProvider();
        static Locale selected;
        static AsyncOperationHandle<LocalizationSettings> initialization;
        static LocalizationSettings() { EngineHost.Resetting += () => { available = new LocalesProvider(); selected = null; initialization = default; }; }
        LocalizationSettings() { }

        public static LocalesProvider AvailableLocales => available; // the host adds its locales to AvailableLocales.Locales

        /// <summary>
        /// Here the first read makes an operation that succeeds on the next frame and loads
        /// nothing, since the host fills the locales and tables. The Localization package loads its
        /// locales and tables asynchronously.
        /// </summary>
        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation =>
            initialization.IsValid() ? initialization : (initialization = new AsyncOperationHandle<LocalizationSettings>(new AsyncOp(true, settings)));

        // Until one is chosen, the first available locale is the selected one.
        public static Locale SelectedLocale
        {
            get => selected ?? (available.Locales.Count > 0 ? available.Locales[0] : null);
            set => selected = value;
        }
    }
}
