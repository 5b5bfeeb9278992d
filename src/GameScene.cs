/*
 * Runs one level's HUD and flow: it enables the chosen bike, sizes the camera's view angle and
 * counts down the time limit. While the player has started, each frame turns the player's x
 * position into meters and score and checks them against task lists, as addCoin does for coins.
 * Pausing sets the time scale to zero behind a pause layer, and Resume sets it back to one.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class GameScene : MonoBehaviour {
	public RollBar[] rollBars;
	public Player[] players;
	public Button m_restartBtn;//重新开始按钮

	public Text coinLable;//金币数文本框
	public int coinNum = 0;
	public Text meterLable;//米数文本框
	public int meter = 0;
	public Text scoreLable;//分数文本框
	public int score = 0;
	public int otherScore = 0;//缓冲因子
	public int disScore = 0;//距离因子
	public Canvas _canvas;//两层画布

	public Slider timeBar;//剩余时间文本框
	public float timeTotal;//时间总量
	public float timeLeft;//剩余时间

	public MusicPlayer soundCtr;//音乐控制器
	public AudioSource _bgMusic;//游戏音乐
	public AudioSource coinAddSound;//拾取硬币音效
	public GameObject warn; //危险警告
	public Sprite missleWarnSp; //警告信息 图片 ，用于 大小计算
	public Sprite missleLine;
	public GameObject giftLayer;//礼物束缚层
	public GameObject rebornLayer;//重生层

	public GameOver  m_gameOver;//游戏结束层
	public RebornLayer m_reborn;//重生层
	public GameObject[] bgs;//四个背景图
	public GameObject[] tutorialInfo;//教学信息
	public GameObject tutorialLayer;//教学层
	public GameObject pauseLayer;//暂停层
	private int _tutorialStep = 0;
	//当前时间统计
	private int timeOnLine = 0;

	public Button _left;
	public Button _right;

	public GameObject buyLayer;

	//celiang
	double lastInterval = 0;
	/// <summary>
	/// frames and lastInterval give the fps shown in OnGUI, averaged over each updateInterval of
	/// real time.
	/// </summary>
	int frames = 0;
	public float updateInterval = 0.5f;
	float fps;
	public List<Task> meterTask = new List<Task>();
	public List<Task> CoinTask = new List<Task>();
	public List<Task> scoreTask = new List<Task>();

	private GUIStyle labelStyle = new GUIStyle ();  
	/// <summary>
	/// Only the first three entries are touched; the one at the useBike index is enabled and stored
	/// in PlayerPrefs.
	/// </summary>
	void Awake () {
		for (int i = 0; i < 3; i++) {
			players[i].gameObject.SetActive(i == Global.In().useBike);
		}
		PlayerPrefs.SetInt ("useBike", Global.In ().useBike);
	}

	public void WatchCallBack() {
		if (m_gameOver != null) {
			m_gameOver.WatchCallBack();
		} else if (m_reborn != null) {
			m_reborn.WatchCallBack();
		}
	}

	// Use this for initialization
	void Start () {
			_bgMusic.mute = Global.In().bgMusicOn==0;
			// Fits the vertical view angle to the aspect ratio: at 1280x720 the height is 360,
			// atan(360/480) is about 0.644 radians, and twice that times 57.3 gives about 73.7
			// degrees.
			float cameraHight = 0.5f*Screen.height*1280.0f/Screen.width;
			float cameraAngleOfview = 2.0f*Mathf.Atan(cameraHight/480)*57.3f;
			GetComponent<Camera>().fieldOfView = cameraAngleOfview;
			// The button held in m_restartBtn opens the pause layer.
			EventTriggerListener.Get(m_restartBtn.gameObject).onClick = this.pauseGame;
			timeLeft = Global.In ().baseTime;
			if (Global.In().useBike == 1) {
				// Bike 1 starts with 20 extra seconds; timeTotal keeps the starting value.
				timeLeft += 20;
			}
			timeTotal = timeLeft;
			// Missions pair onto backgrounds: up to 2 first, 3–4 second, 5–6 third, 7–8 fourth,
			// higher ones reuse the second.
			if (Global.In().playMission <= 2) {
				bgs[0].SetActive(true);
			}else if(Global.In().playMission <= 4){
				bgs[1].SetActive(true);
			}else if(Global.In().playMission <= 6){
				bgs[2].SetActive(true);
			}else if(Global.In().playMission <= 8){
				bgs[3].SetActive(true);
			}else{
				bgs[1].SetActive(true);
			}
			ADSdk.In().callFuncStr("startLevel","level"+Global.In().playMission);
			timeOnLine = PlayerPrefs.GetInt("onLineTime",0);
			// Counts seconds on line from one second after start, saving every tenth count.
			InvokeRepeating("timeCount",1,1);

	}

	void timeCount()
	{
		timeOnLine++;
		if (timeOnLine % 10 == 0) {
			PlayerPrefs.SetInt("onLineTime",timeOnLine);
		}
	}

	// Update is called once per frame
	void Update () {
		//只有游戏开始了才有时间滚动条
		if (Player.Instance.start == true ) {
			//剩余时间减少
			timeLeft -= Time.deltaTime;
			// timeOver is called every frame while time is below zero, until the player is marked
			// dead.
			if (Player.Instance.playerDie == false) {
				if (timeLeft < 0) {
					Player.Instance.timeOver();
				}
			}
			//设置滚动条
			timeBar.value = timeLeft / 200;
			// Meters start 5 units right of the origin; the int cast truncates, so x 105.9 gives
			// 100.
			meter = (int)(Player.Instance.transform.position.x - 5);
			Global.In().checkTask(meterTask,meter);
			meterLable.text = meter.ToString ();
			disScore = meter * 12;
			// Example: 100 meters, 50 other points and 30 coins give 1200 + 50 + 60 = 1310.
			score = disScore + otherScore + coinNum*2;
			Global.In().checkTask(scoreTask,score);
			scoreLable.text = score.ToString();
			if(Global.In().unlockVersion){
				frames ++;
				// Real time is used so the fps figure ignores the time scale.
				float timenow = Time.realtimeSinceStartup;
				if (timenow > lastInterval + updateInterval)
				{				
					fps = (float)(frames / (timenow - lastInterval));
					frames = 0;
					lastInterval = timenow;
				}
			}
		}
		//按下ESC按键
		if (Input.GetKeyDown(KeyCode.Escape)) {
						// Escape pauses only when no gift or tutorial layer is showing and time is
						// not already stopped.
						if (giftLayer.activeSelf == false ) {
								if(tutorialLayer.activeSelf == false){
										if(Time.timeScale != 0){
												pauseGame(null);
										}
								}
						}
		}
	}

	public void playeSound(string _soundId)
	{
		if (Global.In ().effectOn == 1) {
			soundCtr.Play (_soundId);
		}
	}
	//暂停游戏
	private void pauseGame(GameObject go){
		// After game over or with the reborn layer up, pausing is refused unless time is already
		// stopped.
		if(Player.Instance.over == true || rebornLayer.activeSelf == true){
			if(Time.timeScale != 0){
				return;
			}
		}
		if (pauseLayer.activeSelf == true) {
			return;
		}
		PlayerPrefs.SetInt("onLineTime",timeOnLine);
		playeSound ("1015");
		Player.Instance.rocketSound.Pause();
		pauseLayer.SetActive (true);
		pauseLayer.GetComponent<PauseLayer> ().init();
		Time.timeScale = 0;

	}

	//继续游戏
	public void Resume(){
		Time.timeScale = 1;
	}

	//重新开始游戏
	private void restartCallBack(GameObject go){
		Global.In().loadName = "GameScene";
		Player.Instance.removeLoadCallBack();
		UnityEngine.SceneManagement.SceneManager.LoadScene ("LoadingScene");
	}

	//增加其他分数
	public void addScore(int _score)
	{
		otherScore += _score;
	}
	//增加金币数量
	public void addCoin(int _num)
	{
		coinNum += _num;
		coinLable.text = coinNum.ToString ();
		Global.In().checkTask(CoinTask,coinNum);
	}

	//增加剩余时间
	public void addTime(float _time)
	{
		timeLeft += _time;
		// Capped at 150, so with the bar divided by 200 a capped value shows 0.75.
		if (timeLeft > 150) {
			timeLeft = 150;
		}
	}

	public void addMissleWarning(float _y,GameObject missile)
	{
		GameObject _warn =  Instantiate(warn);
		_warn.transform.SetParent(_canvas.transform);
		// The icon sits one warning-sprite width, times 50, left of the screen's right edge at
		// screen y _y; it lives 1.5 seconds and tracks the missile's height meanwhile.
		_warn.GetComponent<Image>().rectTransform.position = new Vector3(Screen.width - missleWarnSp.bounds.size.x*50,_y,0);
		Destroy (_warn, 1.5f);
		_warn.GetComponent<Warning> ().init (missile);
	}

	public void showTutorial(int _dir)
	{
		// The step is not clamped here; the arrows are disabled at steps 0 and 3 to keep it among
		// the four pages.
		_tutorialStep += _dir;
		for(int i=0; i<4; i++)
		{
			tutorialInfo[i].SetActive(_tutorialStep==i);
		}
		_left.interactable = true;
		_right.interactable = true;

		if(_tutorialStep == 0)
		{
			_left.interactable = false;
		}else if(_tutorialStep == 3)
		{
			_right.interactable = false;
		}
	}


	public void startTutorial()
	{
		tutorialLayer.SetActive (true);
	}

	//从太困开始到游戏开始
	public void tutorialEndToStart()
	{
		tutorialLayer.SetActive(false);
		// From the fifth recorded play on, the gift is shown instead of starting directly.
		if (PlayerPrefs.GetInt ("playTimes", 0) >= 5) {
			Player.Instance.showGift ();
		} else {
			Player.Instance.startGame();
		}
	}

	public void closeBuy()
	{
		// Closing the buy layer lets the reborn layer's roll continue.
		rebornLayer.GetComponent<RebornLayer>().pauseRoll = false;
		buyLayer.SetActive (false);
	}

	public void showBuy()
	{
		buyLayer.SetActive (true);
	}

	public void playAddCoinSound(bool ison)
	{
		if (Global.In ().effectOn == 1) {
			// With effects off nothing happens, so a playing sound is not paused either.
			if (ison) {
				coinAddSound.Play ();
			} else {
				coinAddSound.Pause ();
			}
		}
	}
	void OnApplicationFocus(bool isFocus) {
	}

	void OnApplicationPause(bool isPause) {
		if (isPause) {
			
		} else {
			// Coming back to the app pauses the game unless the gift layer is open.
			if(giftLayer.activeSelf == false){
				pauseGame(null);
			}
		}
	}

	void OnGUI() 
	{ 
		if(Global.In().unlockVersion){
		labelStyle.fontSize = 40;
		GUI.Label (new Rect(100,10,100,100), " " + fps.ToString("f2") , labelStyle);  
		} 
	} 
}
