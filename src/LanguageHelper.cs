/*
 * Lists the languages that ship as Lang/<LanguageName>.lang next to the exe, fills the language
 * menu with them (each shown by its LanguageName= text) and switches AppConfig.AppLanguage,
 * raising LanguageChanged. Also maps language names to the short codes of the help pages and
 * URLs, and back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using log4net;

namespace Zenvitor.AirPlayer
{
    public delegate void LanguageChangedEventHandler();

    public static class LanguageHelper
    {
        private static ILog log = LogManager.GetLogger(typeof(LanguageHelper));

        public static event LanguageChangedEventHandler LanguageChanged;

        private static readonly Dictionary<string, string> codes = new Dictionary<string, string>
        {
            { "English", "en" }, { "German", "de" }, { "French", "fr" }, { "Spanish", "es" },
            { "Italian", "it" }, { "Japanese", "jp" }, { "ChineseSimplified", "zh" },
            { "ChineseTraditional", "tw" }, { "ChineseHongKong", "hk" }, { "Czech", "cz" },
            { "Danish", "dk" }, { "Dutch", "nl" }, { "Finnish", "fi" }, { "Greek", "gr" },
            { "Hungarian", "hu" }, { "Norwegian", "no" }, { "Polish", "pl" }, { "Swedish", "se" },
            { "Turkish", "tr" }, { "Portuguese", "pt" }, { "BrazilianPortuguese", "br" }
        };

        /// <summary>
        /// Language name (file name) -> the name it shows in the menu.
        /// </summary>
        private static readonly Dictionary<string, string> languages = new Dictionary<string, string>();

        /// <summary>
        /// Reads the shipped language files; a configured language that does not ship becomes
        /// English.
        /// </summary>
        public static void Initilize()
        {
            languages.Clear();
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lang");
            try
            {
                foreach (string file in Directory.GetFiles(dir, "*.lang").OrderBy(f => f))
                {
                    string line = File.ReadLines(file).FirstOrDefault(l => l.StartsWith("LanguageName="));
                    string name = Path.GetFileNameWithoutExtension(file);
                    languages[name] = line == null ? name : line.Substring("LanguageName=".Length).Trim();
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Failed to read languages in {0}, {1}.", dir, ex.Message);
            }

            if (!languages.ContainsKey(AppConfig.AppLanguage ?? ""))
            {
                AppConfig.AppLanguage = "English";
            }
        }

        public static void LoadUILangItems(ToolStripMenuItem langMenu)
        {
            langMenu.DropDownItems.Clear();
            foreach (var lang in languages)
            {
                var item = new ToolStripMenuItem(lang.Value) { Tag = lang.Key, Checked = lang.Key == AppConfig.AppLanguage };
                item.Click += (s, e) =>
                {
                    foreach (ToolStripItem i in langMenu.DropDownItems)
                    {
                        ((ToolStripMenuItem)i).Checked = i == item;
                    }
                    if (AppConfig.AppLanguage != lang.Key)
                    {
                        AppConfig.AppLanguage = lang.Key;
                        log.InfoFormat("Language changed: {0}.", lang.Key);
                        LanguageChanged?.Invoke();
                    }
                };
                langMenu.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// "" for an unknown code.
        /// </summary>
        public static string LangCodeToName(string langCode)
        {
            return codes.FirstOrDefault(c => c.Value == langCode).Key ?? "";
        }

        /// <summary>
        /// "en" for an unknown name.
        /// </summary>
        public static string GetLanguageCode(string langName)
        {
            string code;
            return codes.TryGetValue(langName ?? "", out code) ? code : "en";
        }
    }
}
