/*
 * An immutable record of one link in the story flow: the output pin it leaves, the input pin it
 * enters, and the node reached.
 */
namespace Stories
{
    public class ArticyFlowBranch
    {
        public readonly ArticyOutputPin outputPin;
        public readonly ArticyInputPin inputPin;
        public readonly ArticyFlowObject nextNode;

        public ArticyFlowBranch(ArticyInputPin inPin, ArticyOutputPin outPin, ArticyFlowObject nextNode)
        {
            inputPin = inPin;
            outputPin = outPin;
            this.nextNode = nextNode;
        }
    }
}
