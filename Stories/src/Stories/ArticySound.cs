/*
 * A sound named by a dialog node, with looping and play-until-stopped flags.
 */
namespace Stories
{
    public class ArticySound
    {
        public string name;
        public bool isLooped;
        public bool isPersistent;
    }
}
