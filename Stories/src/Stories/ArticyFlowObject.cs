/*
 * Base for all nodes in the story flow. Besides the inherited parsing, it builds the node's input
 * and output pins from the "InputPins" and "OutputPins" lists. The prevNodes and parents lists
 * start empty and are not filled here.
 */
using System.Collections;
using System.Collections.Generic;
using GarraVel;

namespace Stories
{
    public class ArticyFlowObject : ArticyObject
    {
        /// <summary>
        /// Not set in this class.
        /// </summary>
        public int nodesUntilEnd;

        public List<ArticyInputPin> inputPins = new List<ArticyInputPin>();
        public List<ArticyOutputPin> outputPins = new List<ArticyOutputPin>();
        public List<ArticyFlowObject> prevNodes = new List<ArticyFlowObject>();

        public List<string> parents = new List<string>();

        public ArticyFlowObject (IDictionary data, ArticyBookData bookData) : base (data, bookData) { }

        protected override void ParseProperties(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseProperties(properties, bookData);
            
            var pins = properties.TryGetDictionaryElement<IList>("InputPins");

            foreach (IDictionary pin in pins)
            {
                inputPins.Add(new ArticyInputPin(pin));
            }

            // The output list is checked for null, so a node without outputs keeps an empty
            // outputPins list.
            var outPins = properties.TryGetDictionaryElement<IList>("OutputPins");
            if (outPins != null)
            {
                foreach (IDictionary pin in outPins)
                {
                    outputPins.Add(new ArticyOutputPin(pin));
                }
            }
        }

        /// <summary>
        /// Linear search by id that returns the first matching input pin, or null when none
        /// matches.
        /// </summary>
        public ArticyInputPin GetInputPin(string id)
        {
            foreach (var pin in inputPins)
            {
                if (pin.id == id)
                {
                    return pin;
                }
            }
            return null;

        }
    }
}
