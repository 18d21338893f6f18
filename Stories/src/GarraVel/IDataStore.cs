/*
 * Declares a typed key/value store with one getter and setter pair for each of string, bool, int,
 * long, float and double. Every getter takes the value to return when the key is absent.
 */
using System;

namespace GarraVel
{
    /// <summary>
    /// PlayerPrefs-like key/value persistence. Stores wrap one another (prefix, obscure, proxy)
    /// down to a backing store.
    /// </summary>
    public interface IDataStore
    {
        event Action onRequireReload;

        bool IsReadOnly { get; }

        void Synchronize();

        /// <summary>
        /// Lets a caller tell an absent key from a stored value that equals the default a getter
        /// would return.
        /// </summary>
        bool HasKey(string key);

        void DeleteKey(string key);

        string GetString(string key, string defaultValue);

        void SetString(string key, string value);

        bool GetBool(string key, bool defaultValue);

        void SetBool(string key, bool value);

        int GetInt(string key, int defaultValue);

        void SetInt(string key, int value);

        long GetLong(string key, long defaultValue);

        void SetLong(string key, long value);

        float GetFloat(string key, float defaultValue);

        void SetFloat(string key, float value);

        double GetDouble(string key, double defaultValue);

        void SetDouble(string key, double value);
    }

}
