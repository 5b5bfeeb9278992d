using UnityEngine;

public class Missile : MonoBehaviour {
	public float _speed = -0.06f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.timeScale < 0.001f) {
			return;
		}
		//飞机不动，物体动
		transform.position = transform.position + new Vector3( _speed * 60 * Time.deltaTime,0,0);
		// Once the player is more than 10 units ahead, it counts as passed and is removed
		// immediately.
		if (Player.Instance.transform.position.x - transform.position.x > 10) {
			Player.Instance.passMissile ();
			DestroyImmediate (this.gameObject);
		}
	}
}
