using UnityEngine;


using UnityEngine.UI;

public class RollBar : MonoBehaviour

{

	public Animator m_animator;

	float[] posX = {-283,-199,-110};

	// Use this for initialization

	void Start ()

	{

		m_animator = GetComponent<Animator>();

	}



	// Update is called once per frame

	void Update ()

	{

	

	}



	public	void rocketBlink()

	{

		// 过期终止计时

		Invoke ("hide", 2.0f);		

		m_animator.SetBool("end",true);

	}



	public	void blink()

	{

		// 过期终止计时

		Invoke ("hide", 3.0f);		

		m_animator.SetBool("end",true);

	}



	public void hide()

	{

		// Cancelling both timers stops a pending blink or second hide; only a bar that is up
		// comes off the count.
		CancelInvoke("hide");

		CancelInvoke("blink");		

		if (gameObject.activeSelf)

			Player.Instance.rollNum --;

		gameObject.SetActive (false);

	}



	public void show( float  time , int _id)

	{

		if (time > 0.0f) {

			// 过期终止计时

			Invoke ("blink", time);		

		}

		// A bar that is already up was counted again by its caller: it counts once.
		if (gameObject.activeSelf)

			Player.Instance.rollNum --;

		RectTransform rtm = GetComponent<RectTransform>();

		// rollNum, already counting this bar, picks the slot: the first bar takes slot 0.
		rtm.anchoredPosition = new Vector3 (posX[Player.Instance.rollNum - 1],-55,0);



		GetComponent<Image> ().color = Color.white;

		

		gameObject.SetActive (true);

	}

}
