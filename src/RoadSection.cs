/*
 * Gives a road piece's length as the x size of its plane's renderer bounds.
 */
using UnityEngine;

public class RoadSection : MonoBehaviour {
	public GameObject plane;
	public int roadId;
	public float getLength () {
		return plane.GetComponent<Renderer>().bounds.size.x;
	}
}
