// Stand-in for the host's library: the localization, serving the phrases of a dictionary file.
using System.Dynamic;
using System.Xml;

namespace Scada.Lang
{
    /// <summary>
    /// Provides the localized phrases.
    /// </summary>
    public static class Locale
    {
        /// <summary>
        /// Represents a dictionary whose members are its phrases.
        /// </summary>
        private class PhraseDictionary(Dictionary<string, string> phrases) : DynamicObject
        {
            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                bool found = phrases.TryGetValue(binder.Name, out string phrase);
                result = phrase;
                return found;
            }
        }

        private static readonly Dictionary<string, Dictionary<string, string>> dictionaries = [];


        /// <summary>
        /// Gets or sets a value indicating whether the language is Russian.
        /// </summary>
        public static bool IsRussian { get; set; }


        /// <summary>
        /// Loads the dictionaries from the file: Dictionary elements with a key, holding Phrase
        /// elements with a key.
        /// </summary>
        public static void LoadDictionaries(string fileName)
        {
            XmlDocument xmlDoc = new();
            xmlDoc.Load(fileName);

            lock (dictionaries)
            {
                foreach (XmlElement dictElem in xmlDoc.DocumentElement.SelectNodes("Dictionary"))
                {
                    Dictionary<string, string> phrases = [];

                    foreach (XmlElement phraseElem in dictElem.SelectNodes("Phrase"))
                    {
                        phrases[phraseElem.GetAttribute("key")] = phraseElem.InnerText;
                    }

                    dictionaries[dictElem.GetAttribute("key")] = phrases;
                }
            }
        }

        /// <summary>
        /// Gets the dictionary by key; a phrase is read as a member, e.g. dict.CloseButton.
        /// </summary>
        public static dynamic GetDictionary(string key)
        {
            lock (dictionaries)
            {
                return new PhraseDictionary(dictionaries.GetValueOrDefault(key) ?? []);
            }
        }
    }
}
