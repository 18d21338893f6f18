using System.Collections.Generic;

namespace Stories
{
    /// <summary>
    /// A flow node that plays sounds when entered.
    /// </summary>
    public interface IArticyPlaySoundNode
    {
        List<ArticySound> GetSounds();
    }
}
