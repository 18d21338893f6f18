/*
 * Defines the autoplay event. One constructor carries the on/off state and speed level for button
 * and level changes. The other carries the dialog box whose text has completed and leaves
 * autoPlayEnabled false and autoPlayLevel at 1.
 */
using GarraVel;

namespace Stories
{
public class AutoPlayEvent : Event
{
    public const string AUTOPLAY_BUTTON_CLICKED = "AUTOPLAY_BUTTON_CLICKED";
    public const string AUTOPLAY_LEVEL_CHANGED = "AUTOPLAY_LEVEL_CHANGED";
    public const string AUTOPLAY_TEXT_COMPLETED = "AUTOPLAY_TEXT_COMPLETED";

    public bool autoPlayEnabled;
    public int autoPlayLevel = 1;
    public UIDialogBoxBase dialogBox;
    
    public AutoPlayEvent(string name, bool autoPlayEnabled, int autoPlayLevel, bool cancelable = false, bool dontLog = false) : base(name, cancelable, dontLog)
    {
        this.autoPlayEnabled = autoPlayEnabled;
        this.autoPlayLevel = autoPlayLevel;
    }
    public AutoPlayEvent(string name, UIDialogBoxBase dialogBox, bool cancelable = false, bool dontLog = false) : base(name, cancelable, dontLog)
    {
        this.dialogBox = dialogBox;
    }
}
}
