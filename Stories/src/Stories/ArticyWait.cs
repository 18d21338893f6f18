/*
 * A flow node with a wait duration, read from the "WaitTime" field of its "Wait" template
 * properties, with 0 passed as the fallback.
 */
using System.Collections;
using System.Collections.Generic;
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class ArticyWait : ArticyFlowObject
    {
        public float waitTime;

        public ArticyWait(IDictionary data, ArticyBookData bookData) : base(data, bookData)
        {

        }

        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            // The base templates are parsed first.
            base.ParseTemplates(properties, bookData);

            var waitProperties = properties.TryGetDictionaryElement<IDictionary>("Wait");
            waitTime = waitProperties.SafeGetFloat("WaitTime", 0f);
        }
    }
}
