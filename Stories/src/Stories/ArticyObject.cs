/*
 * Base for parsed story nodes. The constructor reads "Type", then hands the "Properties"
 * dictionary and, when present, the "Template" dictionary to two virtual hooks. Subclasses extend
 * these hooks and call the base hook first, so shared fields such as the technical name are set
 * before derived parsing uses them.
 */
using System.Collections;
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class ArticyObject
    {
        public string type;
        public string technicalName;
        public string id;
        public string parent;

        public ArticyObject(IDictionary data, ArticyBookData bookData)
        {
            type = DataUtils.TryGetDictionaryElement<string>(data, "Type");

            var properties = DataUtils.TryGetDictionaryElement<IDictionary>(data, "Properties");

            // Without properties nothing else is parsed, templates included, and this class's
            // name, id and parent fields stay null.
            if (properties == null)
            {
                Debug.LogError($"Properties not found for {type}!");
                return;
            }

            ParseProperties(properties, bookData);

            var templates = DataUtils.TryGetDictionaryElement<IDictionary>(data, "Template");

            if (templates != null)
                ParseTemplates(templates, bookData);
        }

        protected virtual void ParseProperties(IDictionary properties, ArticyBookData bookData)
        {
            technicalName = DataUtils.TryGetDictionaryElement<string>(properties, "TechnicalName");
            id = DataUtils.TryGetDictionaryElement<string>(properties, "Id");
            parent = DataUtils.SafeGetString(properties, "Parent", string.Empty);
        }

        protected virtual void ParseTemplates(IDictionary properties, ArticyBookData bookData) { }
    }
}
