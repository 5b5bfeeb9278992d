using UnityEngine;

public class removeSe : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Removes this object 0.5 seconds after it starts.
		Destroy (this.gameObject,0.5f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
