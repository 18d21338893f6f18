/*
 * A flow node with no fields of its own, parsed only by ArticyFlowObject.
 */
using System.Collections;

namespace Stories
{
    public class ArticyCheckpoint : ArticyFlowObject
    {
        public ArticyCheckpoint (IDictionary data, ArticyBookData bookData) : base (data, bookData) { }
    }
}
