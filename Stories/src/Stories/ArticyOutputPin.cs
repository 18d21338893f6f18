/*
 * Output pin of a flow node. The constructor reads the pin id, a compacted action text, and one
 * ArticyPinConnection per entry in "Connections", each naming a target node and its input pin.
 */
using System.Collections;
using System.Collections.Generic;
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class ArticyOutputPin
    {
        public string id;
        public string actions;
        public List<ArticyPinConnection> connections = new List<ArticyPinConnection>();

        public ArticyOutputPin(IDictionary data)
        {
            id = DataUtils.SafeGetString(data, "Id", string.Empty);
            actions = DataUtils.SafeGetString(data, "Text", string.Empty);
            // All spaces and newlines are removed, so "x = 1;\n y = 2" becomes "x=1;y=2"; tabs and
            // carriage returns are kept.
            actions = actions.Replace(" ", string.Empty);
            actions = actions.Replace("\n", string.Empty);

            var connectionList = DataUtils.TryGetDictionaryElement<IList>(data, "Connections");

            if (connectionList != null)
            {
                // Each list entry must be a dictionary; an entry of any other type throws
                // InvalidCastException in the foreach.
                foreach (IDictionary item in connectionList)
                {
                    connections.Add(new ArticyPinConnection(item));
                }
            }
        }
    }

    public class ArticyPinConnection
    {
        public string targetPin;
        public string targetId;

        public ArticyPinConnection(IDictionary data)
        {
            targetPin = DataUtils.SafeGetString(data, "TargetPin", string.Empty);
            targetId = DataUtils.SafeGetString(data, "Target", string.Empty);
        }
    }
}
