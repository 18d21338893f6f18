/*
 * Shows a localized added or removed message after a pin change and restarts a scale tween each
 * time; the handler hooked in Awake hides the message when the tween completes.
 */
using UnityEngine;
using UnityEngine.UI;

using I2.Loc;
using BranoVex.Unity;

namespace Stories{
public class UIPinMessage : MonoBehaviour {
    public TweenScale tween;
    public Text message;

	void Awake(){
		tween.onComplete += delegate {
			this.gameObject.SetActive (false);
		};
	}
        
	public void Show(bool isPined){
		this.gameObject.SetActive (true);

		if (isPined)
        {
			message.text = Zallezo.GetString(LocalizationKeys.CHAPTERVIEWER_BOOK_ADDED.ToString(), LocalizationKeys.CHAPTERVIEWER_BOOK_ADDED.ToString());
		} 
        else 
        {
			message.text = Zallezo.GetString(LocalizationKeys.CHAPTERVIEWER_BOOK_REMOVED.ToString(), LocalizationKeys.CHAPTERVIEWER_BOOK_REMOVED.ToString());
		}

        tween.Reset();
        tween.StartIn();
    }
}
}
