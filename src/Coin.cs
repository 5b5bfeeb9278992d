/*
 * Turns a placed object into a collectible that can replace itself with a styled copy on start,
 * and flies toward the player once a magnet is active and the player is within 4 units.
 */
using UnityEngine;

public class Coin : MonoBehaviour {
	public enum CoinType{
		kBronze,
		kSilver,
		kGold,
		kNone
	};
	public CoinType _coinType;
	/// <summary>
	/// kNone keeps this coin as placed; any other value, with a positive coin level, makes Start
	/// spawn the coinStyle prefab at that enum index.
	/// </summary>
	public CoinType _type = CoinType.kNone;
	private bool flyTo = false;
	// Use this for initialization
	void Start () {
		//判定 type
		if (_type != CoinType.kNone && Player.Instance.coinLevel > 0) {
			GameObject go = Instantiate(Player.Instance.coinStyle [(int)_type]);
			go.transform.parent = transform.parent;
			go.transform.position = transform.position;
			go.transform.localScale = transform.localScale;
			// Only the z angle of the copy's own local rotation is kept; x and y become zero.
			go.transform.rotation = Quaternion.Euler (new Vector3 (0, 0, go.transform.localRotation.eulerAngles.z));
			_coinType = _type;
			// The original is disabled, so its own Update stops running.
			gameObject.SetActive (false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		//判定 磁铁
		if(Time.timeScale < 0.001f){
			return;
		}
		if (Player.Instance != null && !flyTo) {
			if (Player.Instance.magnent) {
				float len = (Player.Instance.transform.position - transform.position).magnitude;
				// flyTo never resets, so once in range the coin keeps chasing even if the magnet
				// ends.
				if (len < 4) {
					flyTo = true;
				}
			}
		}

		if (flyTo) {
			Vector3 target = Player.Instance.transform.position + new Vector3 (0, 0.65f , 0);
			Vector3 dir = target - transform.position;
			dir.Normalize ();
			// The step is per frame, not scaled by delta time: 0.35 units while left of the
			// target, 0.15 once at or past it.
			if (transform.position.x < target.x) {
				dir = dir * 0.35f;
			} else {
				dir = dir * 0.15f;
			}
			transform.position = transform.position + dir;
		}
	}
}
