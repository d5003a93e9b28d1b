/*
 * Holds the user's options as one shared instance, created and filled from isolated storage on the
 * first getSettings call. Save writes them back in the layout that Load reads: seven flags, then
 * the prefixes. Load takes its lines from ContactsSerializer.ReadLines, so a missing file leaves
 * every field at its initializer. Any exception while parsing is swallowed, and the fields keep
 * whatever values were set before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;

namespace ZalvaNor
{
    /// <summary>
    /// The user's options, kept in the phone's isolated storage: seven flags, one a line, then the
    /// frequent prefixes, one a line.
    /// </summary>
    public class AppSettings
    {
        const string fileName = @"settings.dat";
        static AppSettings m_Settings;

        public bool isDefaultMobile = true;
        public bool isAutoRefresh = true;
        public bool isFirstZeroPlus = false;
        public bool isRussiaSupported = false;
        public bool isTransliteration = false;
        public bool isPrefixes = false;
        public bool isVibrate = false;
        public LinkedList<string> frequentPrefixes = new LinkedList<string>();

        /// <summary>
        /// The one instance, read from storage on the first call. Without a readable file the
        /// defaults stay.
        /// </summary>
        public static AppSettings getSettings()
        {
            if (m_Settings == null)
            {
                m_Settings = new AppSettings();
                m_Settings.Load();
            }
            return m_Settings;
        }

        private void Load()
        {
            try
            {
                List<string> lines = ContactsSerializer.ReadLines(fileName);
                if (lines == null) return;
                // Parsing finishes before any field is set, so a non-boolean among the first seven
                // lines throws here and every default stays. With only five lines, the first five
                // flags are set, then flags[5] throws, and isPrefixes, isVibrate and the prefixes
                // keep their defaults.
                bool[] flags = lines.Take(7).Select(bool.Parse).ToArray();
                isDefaultMobile = flags[0];
                isAutoRefresh = flags[1];
                isFirstZeroPlus = flags[2];
                isRussiaSupported = flags[3];
                isTransliteration = flags[4];
                isPrefixes = flags[5];
                isVibrate = flags[6];
                frequentPrefixes = new LinkedList<string>(lines.Skip(7));
            }
            catch (Exception)
            {
            }
        }

        public void Save()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamWriter writer = new StreamWriter(store.CreateFile(fileName)))
            {
                // This order must match the indices in Load, and the count must stay seven. A bool
                // is written as "True" or "False", which bool.Parse reads back.
                foreach (bool flag in new[] { isDefaultMobile, isAutoRefresh, isFirstZeroPlus, isRussiaSupported, isTransliteration, isPrefixes, isVibrate })
                {
                    writer.WriteLine(flag);
                }
                foreach (string prefix in frequentPrefixes)
                {
                    writer.WriteLine(prefix);
                }
            }
        }
    }
}
