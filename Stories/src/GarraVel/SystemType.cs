/*
 * Keeps a type as its serialized FullName and Name strings and resolves the Type with
 * ReflectionUtils.FindType each time Unity deserializes the object. Unity does not serialize the
 * type property, so it is rebuilt on every load. The constructor only stores the names and leaves
 * type null until a deserialization.
 */
using System;
using UnityEngine;
using GarraVel;

namespace GarraVel
{
    [Serializable]
    public class SystemType : ISerializationCallbackReceiver
    {
        public string FullName;
        public string Name;

        public SystemType(string FullName, string Name)
        {
            this.Name = Name;
            this.FullName = FullName;
        }

        public Type type
        {
            get;
            private set;
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // A null, empty or single-space FullName leaves type as it was; otherwise the spelling
            // is converted before the lookup.
            if (!string.IsNullOrEmpty(FullName) && FullName != " ")
            {
                ConvertGarravelNamespace();
                type = ReflectionUtils.FindType(FullName);
            }
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            ConvertGarravelNamespace();
        }

        /// <summary>
        /// Renames the older "Garravel" spelling in stored names to "GarraVel" so the type lookup
        /// can find them.
        /// </summary>
        private void ConvertGarravelNamespace()
        {
            if(this != null)
            {
                if (this.FullName != null)
                {
                    if(this.FullName.Contains("Garravel"))
                    {
                        this.FullName = this.FullName.Replace("Garravel", "GarraVel");
                    }
                }
            }
        }
    }
}
