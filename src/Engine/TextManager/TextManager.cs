/*
 * Keeps localized strings in two static dictionaries: dictionaryUI, keyed by text key and rebuilt
 * from an XML document downloaded for one language, and dictionaryDB, keyed by integer id and
 * filled from server data or JSON. LoadText stores the player id and language and starts GetXml on
 * the GameLogicManager instance; GetXml downloads the XML, parses it through XmlToDico and tracks
 * progress in the retrieving flag that IsRetrieving exposes. Tr looks up a key, replaces {0}, {1}…
 * with its arguments and falls back to the caller's default. Language is a fixed set of five
 * languages, each with a name, code and index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using SimpleJSON;

public class TextManager : MonoBehaviour {

    /// <summary>
    /// The private constructor limits instances to the five fields below, so languages can be
    /// compared by reference.
    /// </summary>
    public class Language {

        private Language(string name, string code, int index)
        {
            Name = name;
            Code = code;
            Index = index;
        }

        public static readonly Language FRENCH = new Language("French", "fr", 0);
        public static readonly Language ENGLISH = new Language("English", "us", 1);
        public static readonly Language GERMAN = new Language("German", "de", 2);
        public static readonly Language SPANISH = new Language("Spanish", "es", 3);
        public static readonly Language PORTUGUESE = new Language("Portuguese", "br", 4);

        public static readonly Language DEFAULT_LANGUAGE = ENGLISH;

        public string Name { get; private set; }
        public string Code { get; private set; }
        public int Index { get; private set; }

        /// <summary>
        /// Declaration order gives the same numbers as the Index values, FRENCH 0 to PORTUGUESE 4.
        /// </summary>
        public enum GameSupportedLanguage
        {
            FRENCH,
            ENGLISH,
            GERMAN,
            SPANISH,
            PORTUGUESE
        }

        /// <summary>
        /// Matches the exact, case-sensitive name or code: "de" or "German" give GERMAN, while
        /// "german", null or an unknown string give ENGLISH.
        /// </summary>
        public static Language GetLanguageByName(string str)
        {

            if (str == null)
            {
                return TextManager.Language.DEFAULT_LANGUAGE;
            }

            if (str.Equals(FRENCH.Name) || str.Equals(FRENCH.Code))
            {
                return FRENCH;
            }

            if (str.Equals(ENGLISH.Name) || str.Equals(ENGLISH.Code))
            {
                return ENGLISH;
            }

            if (str.Equals(GERMAN.Name) || str.Equals(GERMAN.Code))
            {
                return GERMAN;
            }

            if (str.Equals(SPANISH.Name) || str.Equals(SPANISH.Code))
            {
                return SPANISH;
            }

            if (str.Equals(PORTUGUESE.Name) || str.Equals(PORTUGUESE.Code))
            {
                return PORTUGUESE;
            }

            return DEFAULT_LANGUAGE;
        }

        /// <summary>
        /// Indexes 0 to 4 map to a language; any other index gives ENGLISH.
        /// </summary>
        public static Language GetLanguageByIndex(int index)
        {


            if (FRENCH.Index == index)
            {
                return FRENCH;
            }

            if (ENGLISH.Index == index)
            {
                return ENGLISH;
            }

            if (GERMAN.Index == index)
            {
                return GERMAN;
            }

            if (SPANISH.Index == index)
            {
                return SPANISH;
            }

            if (PORTUGUESE.Index == index)
            {
                return PORTUGUESE;
            }

            return DEFAULT_LANGUAGE;
        }
    }
    

    public static Dictionary<string, string> dictionaryUI = new Dictionary<string, string>();
    public static Dictionary<int, string> dictionaryDB = new Dictionary<int, string>();

    /// <summary>
    /// Set by LoadText, trimmed by GetXml and placed in the download URL.
    /// </summary>
    private static string lang;

    private static int playerID;
    /// <summary>
    /// True from the start of GetXml; cleared when the XML is handled if no database texts are
    /// wanted, otherwise only when ConnectDB runs.
    /// </summary>
    private static bool retrieving = false;

    /// <summary>
    /// Records each missing key once, so the handling in Tr is not repeated for it.
    /// </summary>
    private static List<string> alreadyAddedTextKey = new List<string>();

    public static void LoadText(bool textManager_DB, string lang, string urlRoot, int _playerID)
    {
        playerID = _playerID;
        TextManager.lang = lang;
        // Needs GameLogicManager.Instance to exist, since the download runs as its coroutine.
        GameLogicManager.Instance.StartCoroutine(GetXml(textManager_DB, urlRoot));
    }

    [System.Obsolete("Obsolete function, Please use 'string Tr(string key, string defaultValue, params object[] optionalArgs)' instead.")]
    public static string Tr(string key)
    {
        Debug.LogWarning("WARNING: Obsolete function.\nPlease use 'string Tr(string key, string defaultValue, params object[] optionalArgs)' to have a default value.");
        return TextManager.Tr(key, key);
    }

    /// <summary>
    /// Placeholders are replaced by plain text: "Error code : {0}" with 42 gives "Error code : 42";
    /// null arguments become "NULL", and placeholders with no argument remain.
    /// </summary>
    public static string Tr(string key, string defaultValue, params object[] optionalArgs)
    {
        string str = string.Empty;
        if (dictionaryUI.TryGetValue(key, out str))
        {
            for (int i = 0; i < optionalArgs.Length; i++)
            {
                string s = optionalArgs[i] == null ? "NULL" : optionalArgs[i].ToString();
                str = str.Replace("{" + i + "}", s);
            }
            return str;
        }

        // For a missing key, the key is recorded only when the player's language is the game's
        // master language and both key and default are non-empty.
        string gameLang = GameLogicManager.Instance.GetPlayerLang();

        bool isMasterLanguageUsed = TextManager.Language.GetLanguageByName(gameLang) == GameLogicManager.Instance.config.GetGameMasterLanguage();

        if (key != string.Empty && defaultValue != string.Empty && !alreadyAddedTextKey.Contains(key) && isMasterLanguageUsed)
        {
            Hashtable param = new Hashtable();
            param.Add("key", key);
            param.Add("value", defaultValue);
            alreadyAddedTextKey.Add(key);
        }

        // The default value goes through the same substitution as a found text.
        for (int i = 0; i < optionalArgs.Length; i++)
        {
            string s = optionalArgs[i] == null ? "NULL" : optionalArgs[i].ToString();
            defaultValue = defaultValue.Replace("{" + i + "}", s);
        }

        return defaultValue; // On a pas trouver le mot, on retourne le param de base;
    }

    /// <summary>
    /// An empty default becomes "KEY: " plus the id, e.g. "KEY: 17"; these texts get no placeholder
    /// substitution.
    /// </summary>
    public static string Tr(int key, string defaultValue = "")
    {
        if (defaultValue == string.Empty)
        {
            defaultValue = "KEY: " + key;
        }
        string str = string.Empty;
        if (dictionaryDB.TryGetValue(key, out str))
        {
            return str;
        }

        return defaultValue;
    }

    // Convert xml to dictionnary
    public static void XmlToDico(string xml)
    {
        
        XmlDocument doc = new XmlDocument();
        // No resolver, so external references in the downloaded XML are not fetched.
        doc.XmlResolver = null;
        doc.LoadXml(xml);
        // A new dictionary replaces the old one, so keys from a previously loaded language are
        // dropped.
        dictionaryUI = new Dictionary<string, string>();
        RecursiveNodeToDico(dictionaryUI, doc);
    }


    // Extracts information from nodes xml and conserves it in the dictionnary
    private static void RecursiveNodeToDico(Dictionary<string, string> dico, XmlNode node)
    {
        if (node.Name.Equals("string"))
        {
            dico[node.Attributes["key"].Value] = node.FirstChild.InnerText.Trim();
        }


        foreach (XmlNode child in node.ChildNodes)
        {
            RecursiveNodeToDico(dico, child);
        }
    }


    /// <summary>
    /// Reads each Hashtable two entries at a time: the first entry's value is the int id, the next
    /// one's the text. Add raises an exception for an id already present, unlike SetTextsManually,
    /// which skips it.
    /// </summary>
    public static void ConnectDB(object data)
    {
        if (data != null && data.GetType().Equals(typeof(ArrayList)))
        {
            ArrayList responseArray = (ArrayList)data;

            foreach (Hashtable gameTexts in responseArray)
            {
                IDictionaryEnumerator myEnumerator = gameTexts.GetEnumerator();

                while (myEnumerator.MoveNext())
                {
                    int key = Convert.ToInt32(myEnumerator.Value);

                    myEnumerator.MoveNext();

                    string value = Convert.ToString(myEnumerator.Value);

                    dictionaryDB.Add(key, value);
                }
            }
        }
        // Cleared even when the data is null or not an ArrayList.
        retrieving = false;
    }
    private static IEnumerator GetXml(bool textManagerDB, string url_root)
    {
        retrieving = true;
        lang = lang.Trim();

        string path = url_root + "i18n/toXML.php?lang=" + lang;

        WWW www = new WWW(path);
        while (!www.isDone)
        {
            yield return null;
        }


        // On a download error dictionaryUI is left untouched, so earlier texts stay available.
        if (string.IsNullOrEmpty(www.error))
            XmlToDico(www.text);
        www.Dispose();
        // With database texts requested, retrieving stays true until ConnectDB runs.
        if (textManagerDB)
        {
            Hashtable param = new Hashtable();
            param.Add("lang", lang.ToString());
        }
        else
        {
            retrieving = false;
        }
    }

    public static bool IsRetrieving()
    {
        return retrieving;
    }


    /// <summary>
    /// Keys are parsed as ints and ids already present are kept: {"12":"Hello"} adds 12 only if it
    /// is new.
    /// </summary>
    public static void SetTextsManually(JSONClass datas){

        if(datas == null)
        {
            return;
        }

        foreach (KeyValuePair<string, JSONNode> pair in datas.getDico())
        {
            if (!TextManager.dictionaryDB.ContainsKey(int.Parse(pair.Key)))
            {
                TextManager.dictionaryDB.Add(int.Parse(pair.Key), (string)pair.Value);
            }
        }
    }

}
