using UnityEngine;

public class Section : MonoBehaviour {
	public enum RoadType{
		Coin,
		Block,
		Empty,
		Prop
	};
	public RoadType roadType = RoadType.Empty;
	public Texture2D _itemPreview;
	public string itemName = "Empty";
	public float _width = 1;

	/// <summary>
	/// Index reads and writes _index directly, so the two never differ.
	/// </summary>
	public int _index;
	public int Index{
		get{
			return _index;}
		set{
			_index = value; }
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
