/*
 * Drives a UI slider, a percent label, a row of prop images and a target marker. progressTo sets a
 * goal that Update approaches by 0.05 slider units (5 percent) per frame, rewriting the label at
 * each step. The setters instead place values at once, taking percents from 0 to 100 and dividing
 * by 100 for the slider.
 */
using UnityEngine;


using UnityEngine.UI;



public class ProgressBar : MonoBehaviour

{
	public Slider _slider;

	public Text percentText; 



	public Image[] propImage;

	private bool startTo;

	private float _targetPercent;



	// Use this for initialization

	void Start ()

	{

	}

	public Image targetImage;


	// Update is called once per frame

	void Update ()

	{

		if (startTo)

		{

			_slider.value += 0.05f;

			int percent = (int)(_slider.value * 100);

			percentText.text = percent.ToString()+"%"; 



			// Stops once within 0.1 percent of the target, or once past it, since the difference then
			// turns negative.
			if (_targetPercent - _slider.value * 100 < 0.1f)

			{

				startTo = false;

			}	

		}

	}


	public void setImage(int _id)

	{

		// Exactly one of the first four images is shown; an id outside 0 to 3 hides them all, and
		// propImage needs at least four entries.
		for (int i = 0; i <4; i++)

		{

			propImage[i].gameObject.SetActive((_id==i));

		}

	}



	public void setProgressValue(float _percent)

	{

		_slider.value = _percent/100.0f;

	}



	public void propSetProgress(float _percent)

	{


		_slider.value = _percent/100.0f;

		int percent = (int)_percent;

		percentText.text = percent.ToString()+"%"; 

	}



	public void setNum(float _num)

	{
		percentText.text = _num.ToString();

	}



	public void setTargetValue(float _percent)

	{



		// Scales the target image on X only, so 50 gives a scale of 0.5.
		targetImage.transform.localScale = new Vector3 (_percent*0.01f,1,1);

		int percent = (int)_percent;

		percentText.text = percent.ToString()+"%"; 

	}



	public void progressTo(float _percent)

	{

		startTo = true;

		_targetPercent = _percent;

	}



}
