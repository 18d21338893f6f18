/*
 * Converts enum values to and from strings made of the type name, a slash and the value name, the
 * form stored in sound id fields.
 */
namespace GarraVel.SFX
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public static class SFXUtils
    {
        public static string EnumToString<T>(T enumValue) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("Argument must be an enumerated type");
            }

            // Type.ToString gives the full name including the namespace, so the prefix changes if
            // the enum moves.
            return enumValue.GetType().ToString() + "/" + enumValue.ToString();
        }

        public static T StringToEnum<T>(string value) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("Argument must be an enumerated type");
            }
            // Parses only the part after the first slash, so the string must contain one.
            return (T)Enum.Parse(typeof(T), value.Split('/')[1]);
        }

        public static bool IsEnum<T>(string value)
        {
            // Compares only the part before the first slash to T's full name.
            return typeof(T).ToString() == value.Split('/')[0];
        }

        private static bool dirty = true;

        private static List<Type> enums = new List<Type>();

        private static string[] enumValues;
    }
}
