/*
 * Rewards play time with three gifts unlocked at 300, 600 and 1800 seconds of accumulated online
 * time. The counter is loaded from PlayerPrefs, increased once per second by timeCount and saved
 * every third second, so it carries over between sessions. Claimed gifts are remembered under one
 * PlayerPrefs key per gift, and getGift pays rewards through PreSetting.Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeGift : MonoBehaviour
{

    private int timeOnLine;
    public GameObject GiftPanel;
    public GameObject rollLight;
    public Text[] timeTxt;
    /// <summary>
    /// Thresholds in seconds, sharing their index with timeTxt, completeSp, claimBtn and
    /// claimedBtn.
    /// </summary>
    private int[] giftTime = new int[] { 300, 600, 1800 };
    public GameObject[] completeSp;
    public Button[] claimBtn;
    public GameObject[] claimedBtn;
    /// <summary>
    /// True until a gift is claimed; Start loads each entry from its giftGeted key.
    /// </summary>
    private bool[] timeGiftNotGet = new bool[] { true, true, true };
    // Use this for initialization
    void Start()
    {
        timeOnLine = PlayerPrefs.GetInt("onLineTime", 0);
        for (int i = 0; i < 3; i++)
        {
            if (PlayerPrefs.GetInt("giftGeted" + i, 0) == 1)
            {
                timeGiftNotGet[i] = false;
            }
            // Reached gifts show either the claim button or the claimed state. Unreached gifts
            // keep the claim button visible but disabled.
            if (timeOnLine >= giftTime[i])
            {
                claimBtn[i].gameObject.SetActive(timeGiftNotGet[i]);
                claimedBtn[i].SetActive(!timeGiftNotGet[i]);
                completeSp[i].SetActive(!timeGiftNotGet[i]);
            }
            else
            {
                claimBtn[i].interactable = false;
            }
        }
        InvokeRepeating("timeCount", 1, 1);
    }

    private void timeCount()
    {
        timeOnLine++;
        // The counter is saved only every third second, so up to two seconds can be lost if the
        // app stops in between.
        if (timeOnLine % 3 == 0)
        {
            PlayerPrefs.SetInt("onLineTime", timeOnLine);
        }
        for (int i = 0; i < 3; i++)
        {
            // Equality enables a button only at the moment the counter reaches its threshold;
            // thresholds already reached before this session are handled in Start.
            if (timeOnLine == giftTime[i])
            {
                claimBtn[i].interactable = true;
            }
            setText(timeTxt[i], giftTime[i]);
        }
    }

    /// <summary>
    /// Shows the time remaining as mm:ss; for example, a 600 threshold with 125 seconds online
    /// leaves 475 seconds, shown as 07:55.
    /// </summary>
    private void setText(Text _timeText, int _timeMax)
    {
        if (timeOnLine >= _timeMax)
        {
            _timeText.text = "00:00";
        }
        else
        {
            int _time = _timeMax - timeOnLine;
            int _minute = _time / 60;
            int _second = _time - _minute * 60;
            _timeText.text = string.Format("{0:D2}", _minute) + ":" + string.Format("{0:D2}", _second);
        }
    }

    /// <summary>
    /// The gift is marked claimed and saved before the reward is paid. Rewards use negative costs:
    /// 2000 coins, 5000 coins, then 10 diamonds. Any other id saves the flag with no reward.
    /// </summary>
    public void getGift(int _id)
    {
        claimBtn[_id].gameObject.SetActive(false);
        completeSp[_id].SetActive(true);
        claimedBtn[_id].SetActive(true);
        PreSetting.Instance.playeSound("1014");
        PlayerPrefs.SetInt("giftGeted" + _id, 1);
        if (_id == 0)
        {
            ADSdk.In().callFuncStr("ShowToast", "getTimeGift1");
            PreSetting.Instance.costCoin(-2000);
        }
        else if (_id == 1)
        {
            ADSdk.In().callFuncStr("ShowToast", "getTimeGift2");
            PreSetting.Instance.costCoin(-5000);
        }
        else if (_id == 2)
        {
            ADSdk.In().callFuncStr("ShowToast", "getTimeGift3");
            PreSetting.Instance.costDiamond(-10);
        }
    }

    public void showGift()
    {
        PreSetting.Instance.playeSound("1015");
        GiftPanel.SetActive(true);
        ADSdk.In().callFuncStr("ShowToast", "showTimeGift");
    }

    public void close()
    {
        PreSetting.Instance.playeSound("1015");
        GiftPanel.SetActive(false);
    }
    private void Update()
    {
        // Rotates 3 degrees per frame, so the spin speed follows the frame rate.
        rollLight.transform.Rotate(new Vector3(0, 0, -3));
    }
}
