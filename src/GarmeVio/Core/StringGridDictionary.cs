/*
 * Keyed collection of StringGrid tables that can be serialized, adds entries by name, and removes
 * every table whose name matches a regular expression.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;


namespace GarmeVio.Core
{
  [Serializable]
  public class StringGridDictionary : SerializableDictionary<StringGridDictionaryKeyValue>
  {
    public StringGridDictionary() : base() { }

    /// <summary>
    /// 添加表格。
    /// </summary>
    public void Add(string key, StringGrid value)
    {
      Add(new StringGridDictionaryKeyValue(key, value));
    }

    /// <summary>
    /// 移除指定的数据表
    /// </summary>
    public void RemoveSheets(string pattern)
    {
      // Matches are gathered first and removed in a second pass, so Keys is not changed while
      // being enumerated.
      var keysListToBeRemoved = new List<string>();
      foreach (var key in Keys)
      {
        // Matches anywhere in the key unless anchored, e.g. "Sheet" removes "MySheet1".
        if (Regex.IsMatch(key, pattern))
          keysListToBeRemoved.Add(key);
      }
      foreach (var key in keysListToBeRemoved)
        Remove(key);
    }
  }
}
