/*
 * Spins the object endlessly about its local x axis, adding rotation degrees every duration at
 * constant speed.
 */
using UnityEngine;
using DG.Tweening;

public class RotationHelper : MonoBehaviour {

    public float duration = 0f;
    public int rotation = 0;

	// Use this for initialization
	void Start () {
        transform.DORotate(new Vector3(rotation, 0, 0), duration, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
    }

}
