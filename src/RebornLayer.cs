/*
 * Runs the revive offer shown when the player dies: a ten-second countdown ends the game unless
 * the player revives with diamonds or a video ad. init starts the countdown and registers the
 * layer on the player's UI layer. Reborn and close both stop the countdown, hide the layer and
 * clear that registration; Reborn revives the player and close calls gameOver.
 */
using UnityEngine;
using UnityEngine.UI;

public class RebornLayer : MonoBehaviour {
	public Text timeTxt;
	public Text price;
	public GameObject vedioBtn;
	public Button diamondBtn;
	private int _startTime;
	public GameObject roll;
	/// <summary>
	/// Number of revivals already used. It sets the price and decides whether the video button is
	/// offered.
	/// </summary>
	private int _rebornTimes;
	/// <summary>
	/// Freezes both the spinning roll and the countdown while a purchase panel or video is showing.
	/// </summary>
	public bool pauseRoll=false;

	// Use this for initialization
	void Start () {
	
	}

    public void init(int _times)
    {
		_startTime = 10;
		pauseRoll = false;

        // The first tick comes after 0.2 s, then one per second, so the counter reaches 0 and
        // closes the layer about 9.2 s after init.
        InvokeRepeating("timeRoll", 0.2f, 1);
        Player.Instance.m_uiLayer.m_reborn = this;
        _rebornTimes = _times;
        // The video option is offered only on the first revive, and only when the SDK reports a
        // video ready.
        if (_times == 0)
        {
            bool _vedio = ADSdk.In().callFuncReturn("hasVedio");

            if (!_vedio)
            {
                vedioBtn.SetActive(false);
            }
        }
        else
        {
            vedioBtn.SetActive(false);
        }
		// The price grows by 5 per revive: 5 for the first, 10 for the second, 15 for the third.
		// diamondReborn charges the same amount.
		price.text = ((_times+1) * 5).ToString();
	}
	// Update is called once per frame
	void Update () {
		if (pauseRoll)
        {
			return ;  
		}
		roll.transform.Rotate (new Vector3 (0, 0, -200 * Time.deltaTime));
	}
	private void timeRoll(){
		if (pauseRoll)
        {
			return ;
		}
		_startTime--;
		timeTxt.text = _startTime.ToString ();
		if (_startTime == 0) {
			close();
		}
	}

	public void diamondReborn(){
		Player.Instance.m_uiLayer.playeSound ("1015");
		int _diamond = (_rebornTimes + 1) * 5;
		if (Global.In ().diamondNum >= _diamond) {
			Global.In().diamondNum -= _diamond;
			PlayerPrefs.SetInt("diamondNum", Global.In().diamondNum);
			Reborn ();
			ADSdk.In().callFuncStr("ShowToast", "diamondReborn");
		} else {
            // Without enough diamonds, the countdown is frozen while the buy panel is shown.
            pauseRoll = true;
			Player.Instance.m_uiLayer.showBuy();
		}
	}
	public void ADReborn(){
		// The countdown pauses while the video plays; WatchCallBack revives through Reborn.
		pauseRoll = true;
		Player.Instance.m_uiLayer.playeSound ("1015");
        ADSdk.In().callFunc("playVedio");
		ADSdk.In().callFuncStr("ShowToast", "ADReborn");
	}

	public void Reborn(){
	
		CancelInvoke ("timeRoll");
        Player.Instance.reborn();
		gameObject.SetActive (false);
        Player.Instance.m_uiLayer.m_reborn = null;
	}

    public void WatchCallBack()
    {
        Reborn();
    }

	public void close(){
		Player.Instance.m_uiLayer.playeSound ("1015");
        Player.Instance.gameOver();
        
        CancelInvoke("timeRoll");
		gameObject.SetActive (false);
        Player.Instance.m_uiLayer.m_reborn = null;
	}
}
