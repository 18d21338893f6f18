/*
 * Stores a value as text together with a SystemType, and converts the text back with
 * Convert.ChangeType when read.
 */
using UnityEngine;
using System;
using GarraVel;
namespace GarraVel
{
    [Serializable]
    public class SerializableValue
    {
        [SerializeField]
        private SystemType type = null;
        [SerializeField]
        private string value = null;

        public object Get()
        {
            try
            {
                return Convert.ChangeType(value, type.type);
            }
            catch (Exception)
            {
                // Any failure, including a missing type, yields the default for a value type (0
                // for int) and null otherwise.
                Type resolved = type == null ? null : type.type;
                return resolved != null && resolved.IsValueType ? Activator.CreateInstance(resolved) : null;
            }
        }
        public void Set<T>(T value)
        {
            if (value == null)
            {
                this.value = null;
                return;
            }
            this.value = value.ToString();
        }
    }
}
