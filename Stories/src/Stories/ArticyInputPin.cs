/*
 * Parses one input pin of a flow node: its id, its condition text and its incoming connections.
 */
using System.Collections;
using System.Collections.Generic;
using GarraVel;

namespace Stories
{
    public class ArticyInputPin
    {
        public string id;
        public List<ArticyPinConnection> connections = new List<ArticyPinConnection>();
        public string condition;

        public ArticyInputPin(IDictionary data)
        {
            id = data.SafeGetString("Id", string.Empty);
            condition = data.SafeGetString("Text", string.Empty);
            // Only spaces and "\n" are stripped, so a condition "a == 1\n" is stored as "a==1".
            condition = condition.Replace(" ", string.Empty);
            condition = condition.Replace("\n", string.Empty);
            
            var templateData = data.TryGetDictionaryElement<IList>("Connections");

            // With no "Connections" list the pin keeps an empty connection list.
            if (templateData != null)
            {
                foreach (IDictionary connector in templateData)
                {
                    connections.Add(new ArticyPinConnection(connector));
                }
            }
        }
    }
}
