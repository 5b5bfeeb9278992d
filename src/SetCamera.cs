using UnityEngine;




public class SetCamera : MonoBehaviour {

	// Use this for initialization

	void Start () {

		// dp is half the screen height rescaled to a width of 1280.
		float dp = Screen.height*0.5f * 1280 / Screen.width;

		// 57.3 approximates degrees per radian; a 1280x720 screen gives dp 360 and about 60
		// degrees.
		float fieldOfView = Mathf.Atan(dp / 623) * 2 * 57.3f;

		gameObject.GetComponent<Camera>().fieldOfView = fieldOfView;
	}
	
	// Update is called once per frame
	void Update () {
		
	}




}
