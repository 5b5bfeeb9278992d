using UnityEngine;




public class Wheel : MonoBehaviour

{

	// Use this for initialization

	void Start ()

	{

	

	}

	

	// Update is called once per frame

	void Update ()

	{

	

	}



	/// <summary>
	/// These handlers only log names of touching objects and change no state.
	/// </summary>
	void OnTriggerEnter(Collider  coll)

	{

		Debug.Log ("wheel "+ coll.GetComponent<Collider>().name);



	}



	void  OnCollisionEnter (Collision  coll) {		

		Debug.Log ("wheel "+ coll.gameObject.name);

	}



	void OnCollisionStay (Collision collision)

	{		

	}



}
