// Stand-in for the I2 Localization asset (I2.Loc): the game's terms translated from its term table,
// the text file Resources/I2Languages.tsv of the game's data folder. Its first row is "Term" then one
// language name a column, each starting with its code and a space ("en (English)", "pt (Português)");
// each further row is a term and its translations, cells split by tabs, "\n" in a cell a line break.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static string s_TablePath;
        static List<string> s_Languages = new List<string>();
        static readonly Dictionary<string, string[]> s_Terms = new Dictionary<string, string[]>();
        static string s_CurrentLanguage;

        /// <summary>
        /// The language the terms are read in, as its full name. It may be set by name or by code;
        /// a language the table lacks leaves it unchanged. The first language is the default.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                LoadTable();
                return s_CurrentLanguage;
            }
            set
            {
                var index = IndexOfLanguage(value);
                if (index >= 0)
                    s_CurrentLanguage = s_Languages[index];
            }
        }

        public static List<string> GetAllLanguages()
        {
            LoadTable();
            return new List<string>(s_Languages);
        }

        /// <summary>
        /// The term in the current language; a term the table lacks, or one not translated in that
        /// language, comes back as the term itself.
        /// </summary>
        public static string GetTermTranslation(string Term)
        {
            LoadTable();
            if (Term == null || !s_Terms.TryGetValue(Term, out var translations))
                return Term;

            var index = IndexOfLanguage(s_CurrentLanguage);
            if (index < 0 || index >= translations.Length || translations[index].Length == 0)
                return Term;
            return translations[index];
        }

        static int IndexOfLanguage(string language)
        {
            LoadTable();
            if (string.IsNullOrEmpty(language))
                return -1;
            for (int i = 0; i < s_Languages.Count; i++)
            {
                var name = s_Languages[i];
                var space = name.IndexOf(' ');
                if (name == language || (space > 0 && name.Substring(0, space) == language))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Reads the table once for each data folder the game runs from.
        /// </summary>
        static void LoadTable()
        {
            var path = Path.Combine(Application.dataPath, "Resources", "I2Languages.tsv");
            if (path == s_TablePath)
                return;

            s_TablePath = path;
            s_Languages = new List<string>();
            s_Terms.Clear();
            s_CurrentLanguage = null;
            if (!File.Exists(path))
                return;

            var rows = File.ReadAllLines(path);
            if (rows.Length == 0)
                return;

            var header = rows[0].Split('\t');
            for (int i = 1; i < header.Length; i++)
                s_Languages.Add(header[i].Trim());
            for (int r = 1; r < rows.Length; r++)
            {
                var cells = rows[r].Split('\t');
                if (cells[0].Length == 0)
                    continue;
                var translations = new string[cells.Length - 1];
                for (int i = 1; i < cells.Length; i++)
                    translations[i - 1] = cells[i].Replace("\\n", "\n");
                s_Terms[cells[0]] = translations;
            }
            s_CurrentLanguage = s_Languages.Count > 0 ? s_Languages[0] : null;
        }
    }
}
