/*
 * Stores an ordered list of Section components and a length value.
 */
using UnityEngine;
using System.Collections.Generic;
public class Road : MonoBehaviour {
	[SerializeField]
	public List<Section> sectionList = new List<Section>();
	public float totalLength;

	// Use this for initialization
	void Awake () {
		   
	}
}
