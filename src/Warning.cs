/*
 * Keeps a warning icon level with its missile: each frame the missile's height, taken at the
 * player's x and z, is projected to screen space and only the icon's y changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Warning : MonoBehaviour {
	private GameObject missile;
	// Use this for initialization
	void Start () {
	}
	
	public void init(GameObject go){
		missile = go;
	}
	// Update is called once per frame
	void Update () {
		if (missile != null) {
			Vector3 pos =	Camera.main.WorldToScreenPoint (new Vector3 (Player.Instance.transform.position.x, missile.transform.position.y, Player.Instance.transform.position.z));
			Vector3 warnPos = gameObject.GetComponent<Image> ().rectTransform.position;
			gameObject.GetComponent<Image> ().rectTransform.position = new Vector3 (warnPos.x, pos.y, 0);
		}

	}
}
