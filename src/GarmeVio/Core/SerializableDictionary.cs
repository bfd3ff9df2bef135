/*
 * Stores keyed entries in a list Unity can serialize, with a string-keyed lookup rebuilt lazily
 * from that list. Add and Remove change both together, so after the first lookup the dictionary
 * and list hold the same entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarmeVio.Core
{
    /// <summary>
    /// 可序列化字典的键值对基类
    /// </summary>
    [Serializable]
    public abstract class SerializableDictionaryKeyValue
    {
        [SerializeField]
        private string key;

        public string Key
        {
            get { return key; }
            protected set { key = value; }
        }
    }

    /// <summary>
    /// 可序列化字典：键值对存于可序列化的列表，查找用按键的字典
    /// </summary>
    [Serializable]
    public class SerializableDictionary<T> where T : SerializableDictionaryKeyValue
    {
        [SerializeField]
        private List<T> list = new List<T>();
        // Not serialized; rebuilt from the list when a copy first needs it.
        private Dictionary<string, T> dictionary;

        public Dictionary<string, T>.KeyCollection Keys
        {
            get { return Dictionary.Keys; }
        }

        public void Add(T keyValue)
        {
            // Dictionary.Add throws on a duplicate key before the list is touched, so the two
            // don't diverge on duplicates.
            Dictionary.Add(keyValue.Key, keyValue);
            list.Add(keyValue);
        }

        public bool Remove(string key)
        {
            T keyValue;
            if (!Dictionary.TryGetValue(key, out keyValue))
            {
                return false;
            }
            // Using the field directly works because the Dictionary property above has just built
            // it if needed.
            dictionary.Remove(key);
            list.Remove(keyValue);
            return true;
        }

        private Dictionary<string, T> Dictionary
        {
            get
            {
                if (dictionary == null)
                {
                    dictionary = new Dictionary<string, T>();
                    for (int i = 0; i < list.Count; i++)
                    {
                        // If the serialized list holds a key twice, the later entry wins in the
                        // lookup while both stay in the list.
                        dictionary[list[i].Key] = list[i];
                    }
                }
                return dictionary;
            }
        }
    }

    /// <summary>
    /// 表格字典的键值对：表名和表格
    /// </summary>
    [Serializable]
    public class StringGridDictionaryKeyValue : SerializableDictionaryKeyValue
    {
        [SerializeField]
        private StringGrid grid;

        public StringGridDictionaryKeyValue(string key, StringGrid grid)
        {
            // Key has a protected setter, so subclasses set it at construction.
            Key = key;
            this.grid = grid;
        }
    }
}
