/*
 * A kRandom prop, on start, spawns one of three prop prefabs chosen by a roll out of 100, or
 * nothing; other types do nothing here.
 */
using UnityEngine;

 
public class Prop : MonoBehaviour {
	public enum PropType{
		kRocket,
		kMagnent,
		kProtect,
		kTime,
		kMissile,
		kRandom
	};

	public PropType _type;

	public float[] distance = {8,8,8,8};
	public float[] speed = {-0.06f,-0.06f,-0.06f,-0.06f};
	public float[] missiles;

	// Use this for initialization
	void Start () {
		if (_type == PropType.kRandom) {
			Debug.Log ("create random prop");
			// r is 0–99: below 25 magnet, 25–49 rocket, 50–89 protect, 90–99 nothing.
			int r = Random.Range(0,100);
			GameObject go = null;
			if(r < 25){
				go = (GameObject)Resources.Load ("Prefabs/PropMagnent") ;
			}
			else if(r < 50){
				go = (GameObject)Resources.Load ("Prefabs/PropRocket") ; 
			}
			else if(r < 90){
				go = (GameObject)Resources.Load ("Prefabs/Protect") ; 
			}
			else if(r <= 100){
				go = null; 
			}
			if(go != null){
				GameObject g = Instantiate(go);
				// The spawned prop goes under this prop's grandparent.
				g.transform.parent =  transform.parent.gameObject.transform.parent;
				g.transform.position = transform.position;
			}
			Debug.Log ("create random prop end");
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
