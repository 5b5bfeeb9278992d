/*
 * Shows a loading screen that loads the scene named in Global.In().loadName asynchronously and
 * mirrors its progress on a slider. Start asks the ad SDK to show an ad, adds 2 to the saved
 * onLineTime value, and starts the load 0.6 seconds later. Update then copies the load progress
 * into progressBar.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class Loading : MonoBehaviour
{
    float time;
    public Slider progressBar;
    AsyncOperation async;
    int progress;
    bool hide;
    float fps = 10.0f;

    void Start()
    {
        ADSdk.In().callFuncReturn("showNativeAndInter", new object[] { false, 1f, 0.7f, -1f, 0.15f });
        int onlinetime = PlayerPrefs.GetInt("onLineTime", 0);
        PlayerPrefs.SetInt("onLineTime", onlinetime + 2);

        Invoke("delayToStart", 0.6f);
    }
    void delayToStart()
    {
       StartCoroutine(loadScene());
    }

    IEnumerator loadScene()
    {
        yield return new WaitForEndOfFrame();
        async = SceneManager.LoadSceneAsync(Global.In().loadName);
        yield return async;
    }
    void Update()
    {
        if (async != null)
        {
            progressBar.value = async.progress;
            // The hide flag makes hideNativeAd fire once, the first frame progress passes 0.8.
            if (!hide && progressBar.value > 0.8f)
            {
                hide = true;
                ADSdk.In().callFunc("hideNativeAd", null);
            }
        }
    } 
}
