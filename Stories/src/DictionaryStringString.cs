/*
 * Stores string key/value pairs as a serializable list in place of a dictionary so Unity can
 * serialize them. Lookups and updates scan the list in order and match keys with string equality.
 * Setting a key overwrites the first matching pair or appends a new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enables a Dictionary&lt;string, string&gt; to be serialized in the DataManager.
/// </summary>
[Serializable]
public class DictionaryStringString
{
    /// <summary>
    /// String/string pairs
    /// </summary>
    [SerializeField]
    private List<DictionaryStringStringPair> contents = new List<DictionaryStringStringPair>();
    
    [Serializable]
    public class DictionaryStringStringPair
    {
        public string Key = string.Empty;
        public string Value = string.Empty;
    }
    
    public bool HasSpecialKey(string key)
    {
        foreach (var pair in contents)
        {
            if (pair.Key == key)
            {
                return true;
            }
        }
        
        return false;
    }
    
    public string GetSpecialKeyValue(string key)
    {
        foreach (var pair in contents)
        {
            if (pair.Key == key)
            {
                return pair.Value;
            }
        }
        
        // A missing key returns null, and so does a key stored with a null value, so use
        // HasSpecialKey to tell the two apart.
        return null;
    }
    
    public void SetSpecialKeyValue(string key, string value)
    {
        foreach (var pair in contents)
        {
            if (pair.Key == key)
            {
                pair.Value = value;
                return;
            }
        }
        
        DictionaryStringStringPair newPair = new DictionaryStringStringPair();
        newPair.Key = key;
        newPair.Value = value;
        contents.Add(newPair);
    }
}
