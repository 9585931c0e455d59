/*
 * Base for the save dictionaries: it maps each save-data type to the SaveSet that stores it. Both
 * constructors call the virtual Init, with the character name or an empty name, so subclasses fill
 * Dict through Add. Because Init runs from the base constructor, it runs before any subclass
 * constructor body. GetSaveFolderPath turns a name into a prefix.
 */
using System;
using System.Collections.Generic;

namespace SaveUtil
{
    /// <summary>
    /// セーブデータを扱うための辞書の基底
    /// </summary>
    public class SaveDictionaryBase
    {
        public Dictionary<Type, SaveSet> Dict = new Dictionary<Type, SaveSet>();
        public const string CHARA_DELIMITER = "_";

        public SaveDictionaryBase()
        {
            Init();
        }
        public SaveDictionaryBase(string characterName)
        {
            Init(characterName);
        }

        protected virtual void Init(string name = "")
        {
        }

        protected string GetSaveFolderPath(string name)
        {
            string s = string.Empty;
            // Example: "A" gives "A_", while null or empty gives an empty prefix.
            if (!string.IsNullOrEmpty(name))
            {
                s = name + CHARA_DELIMITER;
            }
            return s;
        }

        protected void Add(Type key, SaveSet set)
        {
            Dict.AddOrUpdate(key, set);
        }
    }
}
