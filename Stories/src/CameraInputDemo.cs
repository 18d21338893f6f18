using UnityEngine;
using DG.Tweening;
using SWS;

public class CameraInputDemo : MonoBehaviour {

    splineMove myMove;

    public string infoText = "Welcome to this customized input example";

    // Use this for initialization
    void Start () {
        myMove = this.gameObject.GetComponent<splineMove>();
        // StartMove followed by Pause(0) builds the tween and holds it at the start until Up arrow
        // resumes it.
        myMove.StartMove();
        myMove.Pause(0);
    }
	
	// Update is called once per frame
	void Update () {

        if (myMove.tween == null)
            return;

        // Input is only read while the tween is stopped, so a press during a move is ignored.
        if (myMove.tween.IsPlaying())
            return;

        if (Input.GetKeyDown(KeyCode.UpArrow))
            myMove.Resume();

        
    }

    void OnGUI()
    {
        // The hint box is hidden while the mover is travelling.
        if (myMove.tween != null && myMove.tween.IsPlaying())
            return;

        //Draw Box With GUI On Screen
        GUI.Box(new Rect(Screen.width - 150, Screen.height / 2, 150, 100), string.Empty);
        //Create Rectangle To Place The Label
        Rect rec = new Rect((Screen.width - 130), ((Screen.height / 2) + 10), 110, 90);
        //Draw Label With GUI
        GUI.Label(rec, infoText);
    }

    public void ShowInformation(string text)
    {
        infoText = text;
    }
}
