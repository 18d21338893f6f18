/*
 * Holds one exported enum as a map from integer value to entry name, and resolves integers either
 * to that name or to a C# enum member with the same name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class ArticyEnum
    {
        public string name;
        public Dictionary<int, string> enumValues = new Dictionary<int, string>();

        /// <summary>
        /// Inverts the exported name-to-number map, so {"HAPPY": 2} yields enumValues[2] = "HAPPY";
        /// two names with the same number make Dictionary.Add throw.
        /// </summary>
        public ArticyEnum(IDictionary data)
        {
            name = data.SafeGetString("Type", string.Empty);

            var values = data.TryGetDictionaryElement<IDictionary>("Values");
            foreach (var key in values.Keys)
            {
                var enumKey = (string) key;
                enumValues.Add(values.SafeGetInt(enumKey, 0), enumKey);
            }
        }

        public T GetEnumValue<T>(int value) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("Argument must be an enumerated type");
            }

            // An unknown number is logged and gives default(T), the C# enum member with value 0.
            if (!enumValues.ContainsKey(value))
            {
                Debug.LogError("Value " + value + " not found in enum " + name);
                return default(T);
            }

            try {
                // Parsing is by name, so the C# enum must have a member spelled like the exported
                // entry.
                return (T)Enum.Parse(typeof(T), enumValues[value]);
            } catch (Exception) {
                Debug.LogError("Enum for Articy enun " + name + " is missing value " + enumValues[value]);
                // Until all enums are properly configured, we'll suppress the error for each chapter load and return any enum value
                foreach (KeyValuePair<int, string> lValue in enumValues) {
                    return (T)Enum.Parse(typeof(T), lValue.Value);
                }
                return default(T);
            }
        }

        /// <summary>
        /// Returns the entry name for a number, or an empty string after logging when the number is
        /// not in the map.
        /// </summary>
        public string GetEnumString(int value)
        {
            if (!enumValues.ContainsKey(value))
            {
                Debug.LogError("Value " + value + " not found in enum " + name);
                return string.Empty;
            }

            return enumValues[value];
        }
    }
}
