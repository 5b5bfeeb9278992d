/*
 * Runs a one-hour limited-time challenge. init stores the start time in PlayerPrefs, in whole
 * seconds since a fixed reference date, and sets a pending reward of 5 diamonds. checkIsOn
 * restores that stamp on later runs and shows the timer if one is recorded. While active, Update
 * counts down from 3600 seconds, then hides everything and clears the stamp once the hour has
 * passed. play pays out any pending diamonds once and starts mission 9.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LimitTask : MonoBehaviour
{
    public GameObject limitLayer;
    public GameObject rollBack;
    public Text _timeText;
    public GameObject complete;

    private DateTime dt = DateTime.ParseExact("2016 12 01", "yyyy MM dd", null);
    private int _startTime;
    // Use this for initialization
    void Start()
    {
        Debug.Log("LimitTask start");
    }

    int getNowTime()
    {
        // Seconds elapsed since dt, truncated to int. Measuring from a fixed point lets a stamp
        // saved in one session be compared in a later one.
        return (int)(DateTime.Now - dt).TotalSeconds;
    }

    // Update is called once per frame
    void Update()
    {
        int currentTime = getNowTime();
        int hour = 60 * 60;
        // For example, a start 125 s ago gives 3600 - 125 = 3475 s, which shows as 57:55.
        int totalSec = hour - (currentTime - _startTime);
        if (totalSec < 0)
        {
            gameObject.SetActive(false);
            rollBack.SetActive(false);
            // The stamp is reset to 0 so checkIsOn treats the challenge as over.
            PlayerPrefs.SetInt("limitStart", 0);
        }
        else
        {
            int min = totalSec / 60;
            int sec = totalSec - min * 60;
            _timeText.text = string.Format("{0:D2}", min) + ":" + string.Format("{0:D2}", sec);
        }
    }

    public void init()
    {
        gameObject.SetActive(true);
        rollBack.SetActive(true);
        _startTime = getNowTime();
        Debug.Log("init start time "+ _startTime);
        PlayerPrefs.SetInt("limitStart",_startTime);
        PlayerPrefs.SetInt("getLimitDiamonds", 5);
    }

    public void checkIsOn()
    {
        _startTime = PlayerPrefs.GetInt("limitStart", 0);
        Debug.Log("checkIsOn start time " + _startTime);
        // A stored 0 means no challenge is running.
        if (_startTime > 0)
        {
            gameObject.SetActive(true);
            rollBack.SetActive(true);
        }
    }

    public void show()
    {
        limitLayer.SetActive(true);
        int temp = PlayerPrefs.GetInt("getLimitDiamonds", 0);
        // complete is shown only when the reward has already been taken, that is, when the stored
        // count is 0.
        complete.SetActive(temp == 0);
    }
    public void close()
    {
        limitLayer.SetActive(false);
    }

    public void play()
    {
        int temp = PlayerPrefs.GetInt("getLimitDiamonds", 0);
        if (temp>0)
        {
            // Passes the pending count negated to costDiamond. The count is then zeroed, so a
            // later play pays nothing.
            PreSetting.Instance.costDiamond(-temp);
            complete.SetActive(false);
        }
        PlayerPrefs.SetInt("getLimitDiamonds", 0);
        Global.In().playMission = 9;
        PlayerPrefs.SetInt("playMission", Global.In().playMission);
        ADSdk.In().callFunc("hideIcon", null);
        PreSetting.Instance.playeSound("1015");
        Global.In().loadName = "GameScene";
        Application.LoadLevel("LoadingScene");
    }

}
