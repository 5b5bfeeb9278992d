/*
 * Pause menu shown during a run. init asks the ad SDK to show a native ad, picks the matching
 * layout from its result and blocks Escape for 1.2 s. resume hides the ad and sets the time scale
 * back to 1. mainMenu and restart save tasks, detach Player's load callback and set
 * Global.loadName, then load LoadingScene after a short delay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;

public class PauseLayer : MonoBehaviour
{
    public GameObject pauseAd;
    public GameObject pauseNoAd;

    private bool couldPress;
    private float _time;
    private bool _showNative = true;

    // Use this for initialization
    void Start()
    {

    }

    public void init()
    {
        float top = 610 / 720.0f;
        // The SDK's bool result decides which of the two layouts is shown.
        _showNative = ADSdk.In().callFuncReturn("showNativeAndInter", new object[] { true, 1.0f, top, -1f, 110.0f / 720.0f });
        if (_showNative)
        {
            pauseNoAd.SetActive(false);
            pauseAd.SetActive(true);
        }
        else
        {
            pauseAd.SetActive(false);
            pauseNoAd.SetActive(true);
        }
        couldPress = false;
        // realtimeSinceStartup is unaffected by Time.timeScale, so the 1.2 s Escape delay still
        // passes while time is stopped.
        _time = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        // Once set, the flag stays true until the next init, so later frames skip the time check.
        if (!couldPress && Time.realtimeSinceStartup - _time > 1.2f)
        {
            couldPress = true;
        }
        if (couldPress && Input.GetKeyDown(KeyCode.Escape))
        {
            resume();
        }
    }

    public void resume()
    {
        ADSdk.In().callFunc("hideNativeAd", null);
        Player.Instance.m_uiLayer.playeSound("1015");
        gameObject.SetActive(false);
        Player.Instance.rocketSound.Play();
        Time.timeScale = 1;
    }

    public void mainMenu()
    {
        ADSdk.In().callFunc("hideNativeAd", null);
        Global.In().saveTask();
        Player.Instance.m_uiLayer.playeSound("1015");
        Global.In().loadName = "PreSettingScene";

        //避免异常加载
        Player.Instance.removeLoadCallBack();
        // Invoke runs on scaled time, so the timeScale = 1 below is what lets callLoad fire. With
        // a scale of 0 it would never run.
        Invoke("callLoad", 0.4f);
        Time.timeScale = 1;
        ADSdk.In().callFuncStr("finishLevel", "level" + Global.In().playMission);
        ADSdk.In().callFuncStr("ShowToast", "quiteGame");
    }

    public void restart()
    {
        Player.Instance.removeLoadCallBack();
        ADSdk.In().callFunc("hideNativeAd", null);
        Global.In().saveTask();
        Player.Instance.m_uiLayer.playeSound("1015");
        Global.In().loadName = "GameScene";
        Invoke("callLoad", 0.5f);
        // Same reason as in mainMenu: the 0.5 s Invoke above only elapses once time is running.
        Time.timeScale = 1;
        ADSdk.In().callFuncStr("ShowToast", "quiteGame");
        ADSdk.In().callFuncStr("finishLevel", "level" + Global.In().playMission);
       
    }
    void callLoad()
    {
        SceneManager.LoadScene("LoadingScene");
    }
}
