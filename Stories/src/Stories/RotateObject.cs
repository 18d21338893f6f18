using UnityEngine;

namespace Stories
{
	public class RotateObject : MonoBehaviour {

		public float speed = 10;

		// Update is called once per frame
		void Update () {
			// Speed is in degrees per second. At 10, a full turn takes 36 seconds.
			transform.Rotate (new Vector3 (0, 0, Time.deltaTime * speed));
		}
	}
}
