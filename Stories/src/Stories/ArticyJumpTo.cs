/*
 * Jump node: on top of the base parsing, it reads the id of the node to jump to from "Target" and
 * the input pin to enter from "TargetPin".
 */
using System.Collections;
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class ArticyJumpTo : ArticyFlowObject
    {
        public string targetInputPin;
        public string targetId;

        public ArticyJumpTo(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }

        protected override void ParseProperties(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseProperties(properties, bookData);

            targetId = DataUtils.SafeGetString(properties, "Target", string.Empty);
            // Passes null as the default, where the target id passes an empty string.
            targetInputPin = DataUtils.SafeGetString(properties, "TargetPin", null);
        }
    }
}
