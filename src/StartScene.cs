/*
 * On the app's first start, this runs Global's version update. When the day has changed, it also
 * fetches new tasks and clears the daily counters. It then reads tasks and clears startApp. After
 * that it loads PreSettingScene asynchronously, while Update copies the load progress into the
 * slider.
 */
using UnityEngine;

using System.Collections;

using UnityEngine.UI;

using UnityEngine.SceneManagement;



public class StartScene : MonoBehaviour

{
	AsyncOperation async;

	public Slider _slider;

	// Use this for initialization

	void Start ()

	{

		Application.targetFrameRate = 60; 

		if (Global.In().startApp)

		{			

			Global.In().versionUpdate();

			if (!Global.In().isSameDay())

			{

				Debug.Log("not same day , Reset daily task ");				

				Global.In().getNewTask(); 



				PlayerPrefs.SetInt("vedioPlayTimes",0);

				PlayerPrefs.SetInt("onLineTime",0);



				PlayerPrefs.SetInt("giftGeted0",0);

				PlayerPrefs.SetInt("giftGeted1",0);

				PlayerPrefs.SetInt("giftGeted2",0);

			}

			

			Global.In().readTasks();

			// Cleared so that coming back to this scene skips the version update and daily reset.
			Global.In ().startApp = false;

		}



		StartCoroutine (loadScene());

	}



	IEnumerator loadScene()

	{		

		yield return new WaitForEndOfFrame(); 

		async = SceneManager.LoadSceneAsync("PreSettingScene");

		yield return async;		

	}



	// Update is called once per frame

	void Update ()

	{

		if (async !=null)

		{

			_slider.value = async.progress;

		}

	}


}
