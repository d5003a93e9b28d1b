using System.Collections.Generic;

namespace ZalvaNor
{
    /// <summary>
    /// Turns a contact's name into the codes that the keypad types: one code a word, each letter's
    /// key digit, the first letter in the units place ("Jo" gives 5 + 6*10 = 65). A word is a run of
    /// characters that have a key; a code takes at most nine letters, so it holds only the digits
    /// 2-9 and fits an int.
    /// </summary>
    public class Signature
    {
        public const int maxLetters = 9;
        // Keys 2 to 9 of the phone keypad and of the Russian keypad.
        static readonly string[] m_LatinKeys = { "abc", "def", "ghi", "jkl", "mno", "pqrs", "tuv", "wxyz" };
        static readonly string[] m_RussianKeys = { "абвг", "деёжз", "ийкл", "мноп", "рсту", "фхцч", "шщъы", "ьэюя" };
        const string m_Cyrillic = "абвгдеёжзийклмнопрстуфхцчшщъыьэюя";
        static readonly string[] m_Latin = { "a", "b", "v", "g", "d", "e", "yo", "zh", "z", "i", "y", "k", "l", "m", "n", "o", "p", "r", "s", "t", "u", "f", "kh", "ts", "ch", "sh", "shch", "", "y", "", "e", "yu", "ya" };

        bool m_isRussian;

        /// <summary>
        /// isRussian: Cyrillic letters get the Russian keypad's digits.
        /// </summary>
        public Signature(bool isRussian)
        {
            m_isRussian = isRussian;
        }

        /// <summary>
        /// Fills sig with the codes of the name's words, each code once. With the transliteration
        /// setting on, a Cyrillic word also gets the code of its Latin spelling.
        /// </summary>
        public void GenSignature(ref int[] sig, string name)
        {
            bool transliterate = AppSettings.getSettings().isTransliteration;
            List<int> codes = new List<int>();
            string word = "";
            foreach (char ch in (name ?? "").ToLowerInvariant() + " ")
            {
                if (Key(ch) > 0)
                {
                    word += ch;
                    continue;
                }
                if (word.Length > 0)
                {
                    AddCode(codes, word);
                    if (transliterate) AddCode(codes, Transliterate(word));
                }
                word = "";
            }
            sig = codes.ToArray();
        }

        private int Key(char ch)
        {
            for (int i = 0; i < m_LatinKeys.Length; i++)
            {
                if (m_LatinKeys[i].IndexOf(ch) >= 0 || (m_isRussian && m_RussianKeys[i].IndexOf(ch) >= 0)) return i + 2;
            }
            return 0;
        }

        private void AddCode(List<int> codes, string word)
        {
            int code = 0, degree = 1;
            for (int i = 0; i < word.Length && i < maxLetters; i++, degree *= 10)
            {
                code += Key(word[i]) * degree;
            }
            if (code > 0 && !codes.Contains(code)) codes.Add(code);
        }

        private string Transliterate(string word)
        {
            string latin = "";
            foreach (char ch in word)
            {
                int i = m_Cyrillic.IndexOf(ch);
                latin += i >= 0 ? m_Latin[i] : ch.ToString();
            }
            return latin;
        }
    }
}
