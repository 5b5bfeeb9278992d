/*
 * Drives the player's bike through an endless side-scrolling run. It feeds jump input, forward
 * speed and pitch into a Rigidbody, keeps the camera following, and reacts to triggers and
 * collisions with coins, score pickups, props, missiles and obstacles. Backgrounds and road
 * sections are loaded from Resources in the order given by Session's loop data; each is placed
 * flush after the previous one and destroyed once the player is far enough past it. Timed effects
 * end through Invoke calls, which are cancelled and re-armed when a pickup repeats. Task lists are
 * filled once at start and fed running totals through Global.checkTask.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using RunAndJump;

public class Player : MonoBehaviour
{
	/// <summary>
	/// Indexes the property array; kGold and kScore implicitly take 4 and 5, so the six-slot array
	/// has a slot for each member.
	/// </summary>
	public	enum	PropertyType
	{
		kRocket 	= 0,
		kMagnent 	= 1,
		kProtect 	= 2,
		kTime 		= 3,
		kGold,
		kScore,
	}
	[HideInInspector]
	public	int		goldDouble = 1;
	[HideInInspector]
	public	int		scoreDouble = 1;
	public Rigidbody    body;
	public GameObject	playerMc;
	public GameObject	inMc;

	public GameScene   m_uiLayer;
	public WheelCollider   m_frontWheelCollider;
	public WheelCollider   m_backWheelCollider;
	public GameObject   frontWheelSp;
	public GameObject   backWheelSp;
	public GameObject	touchPanle;
	public GameObject	flyMc;

	/// <summary>
	/// Incremented on each rocket, magnet and protect pickup.
	/// </summary>
	public		int			rollNum = 0;
	public		int			playerId = 0;

	private		Camera		mainCamera;
	private Vector3		_cameraPos;

	private 	Vector3		_oriCaPos;
	private 	Vector3		_oriPlayerPos;
	/// <summary>
	/// m_onRoad is cleared by jump and set again in Update when a wheel touches ground; m_jumpTimes
	/// is 1 between the first and second tap of a double jump.
	/// </summary>
	private 	bool 		m_onRoad = true;
	private 	bool 		m_jump = false;
	private		int			m_jumpTimes = 0;
	private 	bool 		m_rotated = false;
	/// <summary>
	/// Distance from the bike down to whatever the ray hits, or 10000 when nothing is below; it
	/// feeds the animator's Height parameter.
	/// </summary>
	private 	float 		m_groundHeight = 14;


	public	bool			playerDie = false;
	private float 			gravity = -25;
	private float 			jumpSpeed = 8;
	public float			moveSpeed = 5;

	/// <summary>
	/// 0 is normal driving, 1 is rocket flight, and 2 means the rocket has run out and the bike
	/// keeps flying until clear ground lies ahead.
	/// </summary>
	private int flyMode;
	
	// Movement 
	private Animator 	m_animator;

	private 	AnimatorStateInfo 	stateInfo;

	public AudioSource						rocketSound;
	public AudioSource						coinSound;

	public bool								start = false;

	public static Player 					Instance;

	public bool 							magnent = false;

	/// <summary>
	/// Road streaming state: currentRoad indexes the current loop data's scenes, loopTimes counts
	/// passes over them, and currentLoop indexes the list from GetLevelLoopData. roadRun is the
	/// newest section not yet passed, and toRemove holds passed sections in order.
	/// </summary>
	private int 							loopTimes = 1;
	private	int								currentRoad = 0;
	private	int								currentLoop = 0;
	private LevelLoopData					_loopData;
	private List<GameObject>				toRemove = new List<GameObject> ();
	private GameObject						roadRun = null;


	/// <summary>
	/// Same streaming state as the road fields, but for backgrounds driven by GetBgLoopData.
	/// </summary>
	private int 							bgLoopTimes = 1;
	private	int								currentBg = 0;
	private	int								currentBgLoop = 0;
	private LevelLoopData					_bgLoopData;
	private List<GameObject>				bgToRemove = new List<GameObject> ();
	private GameObject						bgRun = null;

	public 	float 							[]property = new float[6];
	/// <summary>
	/// Extra seconds for magnet and protect pickups: 0.2 per prop upgrade level, so level 3 adds
	/// 0.6.
	/// </summary>
	private float 							propertyAdd;


	public GameObject 						protectRound;
	/// <summary>
	/// While true, missiles do not kill, and the capsule colliders are triggers, so obstacles reach
	/// OnTriggerEnter instead of OnCollisionEnter.
	/// </summary>
	private bool 							protect = false;
	private	GameObject						_coinEffect;
	public GameObject 						[]coinStyle = new GameObject[3];


	private GameObject						BG;

	public GameObject 						BG1;
	public GameObject 						BG2;
	public GameObject 						BG3;

	private	GameObject						_missilePre;

	public	int								coinLevel = 0;

	/// <summary>
	/// RoadSection components in load order; _roadId indexes the one the player is on, and both
	/// shift together when the oldest section is destroyed.
	/// </summary>
	private List<RoadSection>				allRoad = new List<RoadSection> ();

	//task
	private	List<Task>						missileTask = new List<Task>();
	private	List<Task>						RocketTask = new List<Task>();
	private	List<Task>						MagnentTask = new List<Task>();
	private	List<Task>						ProtectTask = new List<Task>();
	private	List<Task>						JumpTask = new List<Task>();


	/// <summary>
	/// Running totals for this run that are compared against task targets; rebornTime counts how
	/// many times the reborn offer has been shown.
	/// </summary>
	int 				rebornTime = 0;
	int 				missileNum = 0;
	float 				rocketTime = 0;
	float 				MagnentTime = 0;
	float 				ProtectTime = 0;
	int 				JumpTimes = 0;
	AsyncOperation 		asyncBg;
	AsyncOperation		async;

	/// <summary>
	/// Highest y reached since the last first-tap jump.
	/// </summary>
	float				_heightMax = 0;
	int					rotateTimes = 0;
	int					_roadId = 0;

	/// <summary>
	/// Set true on sections whose roadId is 100 or more, where X rotation is left free.
	/// </summary>
	bool 				couldRotate = false;
	int					rebornTimes = 0;

	public bool			over = false;


	GameObject			magnentEffect;

	/// <summary>
	/// Loads skill values into property by the skill type of the bike. _level is the stored unlock
	/// level minus one.
	/// </summary>
	void Awake()
	{
		Instance = this;
		m_animator = GetComponent<Animator>();
		playerId = Global.In ().useBike;
		Physics.gravity = new Vector3(0, gravity, 0);

		// With no stored unlock key the default 0 gives a level of -1.
		int _level = PlayerPrefs.GetInt("unlock" + playerId, 0 ) - 1;

		// Each of the bike's two skill slots writes into property at the index of its own type, so
		// a second slot with the same type overwrites the first.
		int _type = Global.In ().getSkillType (playerId, 0 );
		property [_type] = Global.In ().getSkillNow (playerId, _type, _level);
		Debug.Log (_type + " property[_skillType ] " + property [_type]);

		_type = Global.In ().getSkillType (playerId, 1 );
		property [_type] = Global.In ().getSkillNow (playerId, _type, _level);

		// Gold and score skills are loaded whatever types the two slots hold.
		property [(int)PropertyType.kGold] = Global.In ().getSkillNow (playerId, (int)PropertyType.kGold, _level);
		property [(int)PropertyType.kScore] = Global.In ().getSkillNow (playerId, (int)PropertyType.kScore, _level);
	}


	void Start () 
	{

		// Missions 0–4 use BG1, 5–8 use BG2, and 9 and above use BG3; for example, mission 6 picks
		// BG2.
		if (Global.In ().playMission < 5) {
			BG = BG1;
		} else if (Global.In ().playMission < 9) {
			BG = BG2;
		} else {
			BG = BG3;
		}
		BG.SetActive (true);

		body = GetComponent<Rigidbody>();

		// Init
		mainCamera = Camera.main;
		_oriCaPos = mainCamera.transform.position;
		_oriPlayerPos = transform.position;
		// Fixed offset from the bike to the camera, which Update reapplies every frame.
		_cameraPos = mainCamera.transform.position - gameObject.transform.position;
		EventTriggerListener.Get(touchPanle).onDown = jump;

		List<LevelLoopData> _data = Singleton<Session>.Instance.GetLevelLoopData();

		_loopData = _data [currentLoop];

		// Lets a background placed by an additively loaded scene named "Bg" join the chain;
		// gameOver removes this handler before loading its own scene.
		SceneManager.sceneLoaded += sceneLoaded;

		List<LevelLoopData> _bgData = Singleton<Session>.Instance.GetBgLoopData();
		_bgLoopData = _bgData [currentBgLoop];

		// The first background load finds no "BgOld" object, so it also enables physics and starts
		// the first road load.
		StartCoroutine (loadBg ());

		propertyAdd = Global.In ().propLevel [(int)Global.PropertyEnum.pProp] * 0.2f;
		if (Global.In ().startApp) {
			Global.In ().readTasks ();
		}
		initTask ();
		// The bike stays frozen until that first background is placed.
		body.isKinematic = true;

		rocketSound.mute = Global.In ().effectOn == 0;
		coinSound.mute = Global.In ().effectOn == 0;
		_coinEffect = (GameObject)Resources.Load ("Prefabs/CoinEffect");
		coinLevel = Global.In ().propLevel [(int)Global.PropertyEnum.pCoin];
		// Coin prefabs are picked by coin upgrade level, so level 0 loads BronzeCoin1, SilverCoin1
		// and GoldCoin1.
		coinStyle [0] = (GameObject)Resources.Load ("Prefabs/BronzeCoin" + (coinLevel + 1));
		coinStyle [1] = (GameObject)Resources.Load ("Prefabs/SilverCoin" + (coinLevel + 1));
		coinStyle [2] = (GameObject)Resources.Load ("Prefabs/GoldCoin" + (coinLevel + 1));

		_missilePre = (GameObject)Resources.Load ("Prefabs/Missile");

		// The first launch shows the tutorial and clears the flag. After that, the gift offer is
		// shown once playTimes reaches 5, and otherwise the run starts after one second.
		if (PlayerPrefs.GetInt ("tutorial", 1) == 1) {
			PlayerPrefs.SetInt ("tutorial", 0);
			m_uiLayer.startTutorial ();
		} else {
			if (PlayerPrefs.GetInt ("playTimes", 0) >= 5) {
				showGift ();
			} else {
				Invoke ("delayStart", 1);
			}
		}
	}

	public void startGame()
	{
		start = true;
		m_animator.SetBool ("start", true);
		// Bike 2 begins every run in rocket flight.
		if (Global.In ().useBike == 2) {
			getRocket ();
		}

	}

	public void showGift()
	{
		// When a gift ad is available, only the gift layer is shown and no start is scheduled from
		// here.
		if (ADSdk.In().callFuncReturn ("hasGiftAd", null)) {
			m_uiLayer.giftLayer.SetActive (true);
		} else {
			Invoke ("delayStart", 1);
		}
	}

	void delayStart()
	{
		startGame ();
	}

	/// <summary>
	/// Sends an unfinished task to the list for its type. Meter, score and coin tasks go to the UI
	/// layer's lists; the rest stay here and are checked when their counters change. Completed
	/// tasks and other types are dropped.
	/// </summary>
	void sortTask( Task  _task )
	{
		if (_task.hasComplete ()) {
			return;
		}
		Debug.Log ("has " + _task.taskType);
		switch (_task.taskType) {
		case Task.TaskType.kMeter:
			m_uiLayer.meterTask.Add (_task);
			break;
		case Task.TaskType.kScore:
			m_uiLayer.scoreTask.Add (_task);
			break;
		case Task.TaskType.kJumpTimes:
			JumpTask.Add (_task);
			break;
		case Task.TaskType.kMagnentTime:
			MagnentTask.Add (_task);
			break;
		case Task.TaskType.kCoin:
			m_uiLayer.CoinTask.Add (_task);
			break;
		case Task.TaskType.kProtectTime:
			ProtectTask.Add (_task);
			break;
		case Task.TaskType.kRocketTime:
			RocketTask.Add (_task);
			break;
		case Task.TaskType.kMissiles:
			missileTask.Add (_task);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// The three daily tasks are always sorted. Level tasks apply only to missions 0–8, three per
	/// mission from index playMission*3; for example, mission 2 uses entries 6, 7 and 8.
	/// </summary>
	void initTask()
	{
		for (int i = 0; i < 3; i++) {
			sortTask( Global.In().DailyTask[i] );
		}
		if (Global.In ().playMission <= 8) {
			for (int i = 0; i < 3; i++) {
				sortTask( Global.In().LevelTask[Global.In ().playMission * 3 + i] );
			}
		}
	}

	public void showTaskComplete( Task _task )
	{
		StartCoroutine (showAnimation (_task));
	}

	/// <summary>
	/// Waits for the task prefab named by picId to load, then shows it beside the restart button at
	/// 1.2 scale.
	/// </summary>
	IEnumerator showAnimation(Task _task)
	{
		
		ResourceRequest _taskPre = Resources.LoadAsync ("Prefabs/Task/task"+_task.picId);
		while (!_taskPre.isDone) {
			yield return 0;
		}

		if ( _taskPre.isDone )
		{
			GameObject 	_node = GameObject.Instantiate (_taskPre.asset as GameObject);
			_node.transform.parent = m_uiLayer.m_restartBtn.transform.parent;
			_node.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
			TaskBox _box = _node.GetComponent<TaskBox>();
			_box.inGameMode(_task);
		}

		yield return null;
	}


	public void passMissile()
	{
		missileNum++;
		Global.In ().checkTask (missileTask, missileNum);
	}
		
	public void addLoadCallBack()
	{
		SceneManager.sceneLoaded += sceneLoaded;
	}

	public void removeLoadCallBack()
	{
		SceneManager.sceneLoaded -= sceneLoaded;
	}


	/// <summary>
	/// Renames the newly loaded "Bg" to "BgOld" and puts its left edge at the right edge of the
	/// previous background. Its x is the previous centre plus half of each width: a previous centre
	/// of 0 with width 100 and a new width of 80 gives x = 90.
	/// </summary>
	void sceneLoaded(Scene _scene, LoadSceneMode _mode )
	{
		GameObject 		_findBg = GameObject.Find ("Bg");

		if (_findBg != null) {
			GameObject _findBgOld = GameObject.Find ("BgOld");
			_findBg.name = "BgOld";
			// The lookup for "BgOld" runs before the rename, so finding nothing means this is the
			// first background after the starting one, which also enables physics and starts the
			// road.
			if (_findBgOld == null) {
				float _x = BG.transform.position.x + BG.GetComponent<Renderer> ().bounds.size.x * 0.5f
				                    + _findBg.GetComponent<Renderer> ().bounds.size.x * 0.5f;
				_findBg.transform.position = new Vector3 (_x, 0, 108.8f);
				body.isKinematic = false;
				StartCoroutine (loadPrefabRoad ());
			} else {
				// The last bgToRemove entry is the background just passed, which Update added
				// before asking for the next one.
				float _x = bgToRemove [bgToRemove.Count - 1].transform.position.x + bgToRemove [bgToRemove.Count - 1].GetComponent<Renderer> ().bounds.size.x * 0.5f
					+ _findBg.GetComponent<Renderer> ().bounds.size.x * 0.5f;
				_findBg.transform.position = new Vector3 (_x, 0, 108.8f);
			}

			bgRun = _findBg;
		}
	
	}


	/// <summary>
	/// Steps through the background scenes. After the last one it wraps to 0 and counts a loop;
	/// once the count reaches the data's loop value, it moves to the next loop data. For example, 3
	/// scenes with loop 2 play 0,1,2,0,1,2 and then switch.
	/// </summary>
	void getNextBg()
	{
		Debug.Log ("getNextBg ==========================");
		if (currentBg < _bgLoopData.scenes.Count - 1) {
			currentBg++;
		}
		else
		{
			currentBg = 0;
			Debug.Log (Time.time + "bgLoopTimes " + bgLoopTimes + "_bgLoopData.loop " + _bgLoopData.loop);
			if (bgLoopTimes == _bgLoopData.loop) {

				List<LevelLoopData> _data = Singleton<Session>.Instance.GetBgLoopData();
				currentBgLoop++;

				bgLoopTimes = 1;
				_bgLoopData = _data [currentBgLoop];
			}
			else
			{
				bgLoopTimes++;
			}
		}
		Debug.Log("getNextBg start coroutine" + _bgLoopData.scenes[currentBg]);
		StartCoroutine (loadBg ());
	}

	/// <summary>
	/// Places a Resources prefab the same way sceneLoaded places a scene background, all at depth z
	/// 108.8.
	/// </summary>
	IEnumerator loadBg()
	{
		Debug.Log ("load bg " + "Prefabs/Bgs/Bg" + _bgLoopData.scenes [currentBg]);
		ResourceRequest _bgPrefab = Resources.LoadAsync ("Prefabs/Bgs/Bg" + _bgLoopData.scenes [currentBg]);
		while (!_bgPrefab.isDone) {
			yield return 0;
		}

		if ( _bgPrefab.isDone )
		{
			GameObject 	bg = GameObject.Instantiate (_bgPrefab.asset as GameObject);

			if (bg != null) {
				// A fresh instance is still named as a clone here, so this lookup sees only
				// earlier backgrounds.
				GameObject _findBg = GameObject.Find ("BgOld");
				bg.name = "BgOld";
				if (_findBg == null) {
					float _x = BG.transform.position.x + BG.GetComponent<Renderer> ().bounds.size.x * 0.5f
					           	+ bg.GetComponent<Renderer> ().bounds.size.x * 0.5f;
					bg.transform.position = new Vector3 (_x, 0, 108.8f);
					body.isKinematic = false;
					StartCoroutine (loadPrefabRoad ());
				} else {
					float _x = bgToRemove [bgToRemove.Count - 1].transform.position.x + bgToRemove [bgToRemove.Count - 1].GetComponent<Renderer> ().bounds.size.x * 0.5f
					+ bg.GetComponent<Renderer> ().bounds.size.x * 0.5f;
					bg.transform.position = new Vector3 (_x, 0, 108.8f);
				}

				bgRun = bg ;
			}
		}

		yield return null;

	}



	/// <summary>
	/// Advances through the road scenes with the same wrap and loop counting as getNextBg.
	/// </summary>
	void getNextRoad()
	{
		if (currentRoad < _loopData.scenes.Count - 1) {
			currentRoad++;
		}
		else
		{
			currentRoad = 0;
			if (loopTimes == _loopData.loop) {
				
				List<LevelLoopData> _data = Singleton<Session>.Instance.GetLevelLoopData();
				currentLoop++;

				loopTimes = 1;
				_loopData = _data [currentLoop];
			}
			else
			{
				loopTimes++;
			}
		}

		StartCoroutine (loadPrefabRoad ());
	}


	/// <summary>
	/// Every section is named "missionAdded". The first goes at x 5, and later ones start where the
	/// last passed section ends; for example, a last section at x 20 with length 30 ends at 35, so
	/// a new section of length 10 is centred at 40.
	/// </summary>
	IEnumerator loadPrefabRoad()
	{
		ResourceRequest _roadsLoad = Resources.LoadAsync ("Prefabs/Road/Road"+_loopData.scenes[currentRoad]);
		while (!_roadsLoad.isDone) {
			yield return 0;
		}

		if ( _roadsLoad.isDone )
		{
			GameObject 	road = GameObject.Instantiate (_roadsLoad.asset as GameObject);

			GameObject _findRoad = GameObject.Find ("missionAdded");
			road.name = "missionAdded";
			if (_findRoad == null) {
				road.transform.position = new Vector3 (5, 0, 107.243f);
			} else {
				float _lastEnd = toRemove [toRemove.Count - 1].transform.position.x + toRemove [toRemove.Count - 1].GetComponent<RoadSection> ().getLength() * 0.5f;
				road.transform.position = new Vector3 (_lastEnd + road.GetComponent<RoadSection> ().getLength() * 0.5f
					, 0, 107.243f);

			}
			// FixedUpdate reads this id to choose the rotation constraints.
			road.GetComponent<RoadSection> ().roadId = _loopData.scenes [currentRoad];
			roadRun = road ;
			allRoad.Add (road.GetComponent<RoadSection> ());
		}

		yield return null;
	}


	/// <summary>
	/// Clears contactTime 0.2 seconds after a jump; until then Update ignores wheel contact, so
	/// wheels still touching at take-off do not count as a landing.
	/// </summary>
	void setContact(){
		contactTime = false;
	}

	bool	contactTime = true;

	/// <summary>
	/// The first tap while grounded sets the vertical speed to jumpSpeed. The second tap, while
	/// airborne, adds an impulse of 200 − 25 × vertical speed, so falling gives a bigger boost: vy
	/// 3 gives 125 and vy −2 gives 250. Further taps do nothing until landing.
	/// </summary>
	void	jump( GameObject _obj )
	{
		if (playerDie) {
			return;
		}
		if(m_onRoad && m_jumpTimes == 0) {
			m_uiLayer.playeSound ("1005");
			JumpTimes++;
			m_onRoad = false;
			CancelInvoke ("setContact");
			Invoke ("setContact", 0.2f );
			Global.In ().checkTask (JumpTask, JumpTimes);
			contactTime = true;
			m_jumpTimes = 1;
			body.velocity = new Vector3 (body.velocity.x, jumpSpeed, 0);
			_heightMax = 0;
			// A 30% chance of a spin; m_rotated makes FixedUpdate turn the model through 24 steps.
			int _rand = UnityEngine.Random.Range (0, 100);
			if (_rand < 30) {
				m_animator.SetFloat ("rand", 1);
				m_rotated = true;
			} else {
				m_animator.SetFloat ("rand", -1);
			}
			m_animator.SetBool ("Jump", true);
		}
		else if( m_jumpTimes == 1)
		{
			m_uiLayer.playeSound ("1005");
			m_onRoad = false;
			contactTime = true;
			CancelInvoke ("setContact");
			Invoke ("setContact", 0.2f );
			JumpTimes++;
			Global.In ().checkTask (JumpTask, JumpTimes);
			m_jumpTimes = 0;
			body.AddRelativeForce (new Vector3 (0, 200 - 25 * body.velocity.y, 0), ForceMode.Impulse);
			// The second-jump nose tilt is skipped while a spin is running.
			if (!m_rotated) {
				playerMc.transform.localRotation = Quaternion.Euler (-10, 0, 0);
			}
		}

	}



	/// <summary>
	/// Does nothing while timeScale is about zero (paused).
	/// </summary>
	void 		Update()
	{
		if (Time.timeScale < 0.001f) {
			return;
		}

		Vector3 _nowPos = gameObject.transform.position + _cameraPos;
		// The camera follows x and z fully but only half of the vertical movement: starting at y 5
		// with a target of 9, it ends at 7.
		_nowPos.y = _oriCaPos.y + (_nowPos.y - _oriCaPos.y) * 0.5f;
		
		mainCamera.transform.position = _nowPos;

		if (transform.position.y > _heightMax ) {
			_heightMax = transform.position.y;
		}

		if (! m_onRoad) {
			if (!contactTime) {

				if (m_frontWheelCollider.isGrounded || m_backWheelCollider.isGrounded) {
					m_onRoad = true;
					m_jumpTimes = 0;
				}
			}
		}
		RaycastHit hit;  
		if(Physics.Raycast(transform.position , -Vector3.up , out hit)){  
			m_groundHeight = hit.distance;  
		}else{  
			m_groundHeight = 10000;  
		}  
		if(body.velocity.y < 0 ){  
			m_animator.SetBool("Jump",false);  
		}  

		m_animator.SetBool("OnRoad",m_onRoad);
		m_animator.SetFloat("Height",m_groundHeight);
		m_animator.SetFloat("SpeedY",body.velocity.y);
		m_animator.SetFloat("Speed",body.velocity.magnitude);  
		// Wheel sprites turn by an angle proportional to horizontal speed each frame.
		frontWheelSp.transform.Rotate (new Vector3 (0.5f * body.velocity.x, 0, 0));
		backWheelSp.transform.Rotate (new Vector3 (0.5f * body.velocity.x, 0, 0));


		stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
		// Crash and timeOver are cleared once their animation states are reached, so each triggers
		// once.
		if (stateInfo.IsName ("falling")) {
			m_animator.SetBool ("Crash", false);
		}
		if (stateInfo.IsName ("lose")) {
			m_animator.SetBool ("timeOver", false);
		}
		if (bgRun != null) {
			float _x = bgRun.transform.position.x + bgRun.GetComponent<Renderer> ().bounds.size.x * 0.5f;
			// When the player is within 50 units of the current background's right edge, it is
			// moved to bgToRemove and the next one is requested.
			if (transform.position.x > _x - 50) {
				
				bgToRemove.Add (bgRun);
				bgRun = null;
				getNextBg ();
			}
		}

		for (int i = 0; i < bgToRemove.Count; i++) {
			float x = bgToRemove[i].transform.position.x + bgToRemove[i].GetComponent<Renderer>().bounds.size.x * 0.5f;
			// Backgrounds are destroyed once the player is 30 units past their right edge.
			if (transform.position.x > x + 30) {

				Destroy (bgToRemove [i]);
				bgToRemove.RemoveAt (i);
			}

		}

		if (roadRun != null) {
			float _x = roadRun.transform.position.x + roadRun.GetComponent<RoadSection> ().getLength() * 0.5f;
			// The next road section is requested when the player is within 8 units of the current
			// section's end.
			if (transform.position.x > _x - 8) {
				toRemove.Add (roadRun);
				roadRun = null;
				getNextRoad ();
			}
		}

		// The two most recently passed sections are kept, since new sections are placed against
		// the last one. When one is destroyed, _roadId drops by one and allRoad loses its front
		// entry so the index still points at the same section.
		for (int i = 0; i < toRemove.Count-2; i++) {
			float x = toRemove[i].transform.position.x + toRemove[i].GetComponent<RoadSection> ().getLength() * 0.5f;
			if (transform.position.x > x + 10) {
				_roadId--;
				allRoad.RemoveAt (0);
				Destroy (toRemove [i]);
				toRemove.RemoveAt (i);
			}

		}
	}

	/// <summary>
	/// Each call moves y 6% of the way toward 3.4 (y 1 becomes 1.144) and holds a flat horizontal
	/// speed of 10.
	/// </summary>
	void fly()
	{
		Vector3 _pos = transform.position;
		_pos.y += 0.06f * (3.4f - _pos.y);
		transform.position = _pos;
		moveSpeed = 10;
		body.velocity = new Vector3 (moveSpeed, 0, 0);
	}

	void FixedUpdate()
	{

		if (Time.timeScale < 0.001f) {
			return;
		}

		// Reads the quaternion's x component, not an angle. While it lies outside ±0.05 the model
		// is offset and rotated by −15° about x; otherwise its pose is reset.
		if (!m_rotated) {
			float rx = playerMc.transform.localRotation.x;
			if (rx > 0.05f || rx < -0.05f) {
				playerMc.transform.localPosition = new Vector3 (0, 2.25f, 0);
				inMc.transform.localPosition = new Vector3 (0, -1.07f, 0);
				playerMc.transform.Rotate (new Vector3 (-15, 0, 0));

			} else {
				playerMc.transform.localPosition = new Vector3 (0, 0, 0);
				playerMc.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
				inMc.transform.localPosition = new Vector3 (0, 0, 0);
				
			}
		} else {
			// 24 steps of −15° make one full turn about y.
			rotateTimes++;
			playerMc.transform.localRotation = Quaternion.Euler (0, -15 * rotateTimes, 0);
			if (rotateTimes == 24) {
				m_rotated = false;
				rotateTimes = 0;
			}
		}

		if (allRoad.Count > 0) {
			// When the player passes the current section's end, the index advances. Sections with
			// roadId 100 or more leave X rotation free so the bike can pitch; others freeze it.
			if (allRoad[_roadId].gameObject.transform.position.x + allRoad[_roadId].getLength() * 0.5f < transform.position.x ) {
				_roadId++;
				if (allRoad [_roadId].roadId >= 100) {
					couldRotate = true;
					body.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
				} else {
					couldRotate = false;
					body.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
				}
			}
		}
			
		float rot = Instance.body.rotation.eulerAngles.x;

		// Pitch within 2° of level, on either side of 0/360, snaps to level facing y 90.
		if( Mathf.Abs (rot) <= 2) {
			transform.localRotation = Quaternion.Euler (0, 90, 0);
			rot = 0;
		} 
		if( Mathf.Abs (rot-360) <= 2) {
			transform.localRotation = Quaternion.Euler (0, 90, 0);
			rot = 0;
		} 
		// In the air, pitch eases 2° toward level each step: 10° becomes 8° and 350° becomes 352°.
		if( !m_frontWheelCollider.isGrounded && !m_backWheelCollider.isGrounded ) {

			float _tilt = 0;

				if (rot > 2 && rot < 90) {
					_tilt = rot - 2;
					if (_tilt < 0) {
						_tilt = 0;
					}
					transform.localRotation = Quaternion.Euler (_tilt, 90, 0);
				} else if (rot > 270 && rot < 358) {
					_tilt = rot + 2;
					if (_tilt > 360) {
						_tilt = 0;
					}
					transform.localRotation = Quaternion.Euler (_tilt, 90, 0);
				}
		}

		// A dead bike keeps falling but stops moving forward.
		if (playerDie) {
			body.velocity = new Vector3 (0,body.velocity.y,0);
		}
		else if (flyMode == 1) {
			fly ();
		} else if (flyMode == 2) {
			// After the rocket ends, 100 downward rays spaced 0.2 apart check the 20 units ahead.
			// Flight ends only when every ray hits and none hits a "block"; then the rocket model
			// is swapped out, protection lasts 2 more seconds, and the magnet ends.
			bool _fly = true;
			Vector3 _pos = transform.position;
			for (int i = 0; i < 100; i++) {
				RaycastHit hit;
				if (Physics.Raycast (_pos, -Vector3.up, out hit)) {
					if (hit.collider.CompareTag ("block")) {
						_fly = false;
						break;
					}
				} else {
					_fly = false;
					break;
				}
				_pos = new Vector3 (_pos.x + 0.2f, _pos.y, _pos.z);
			}
			if (_fly) {
				playerMc.SetActive (true);
				flyMc.SetActive (false);
				protectRound.SetActive (true);
				m_uiLayer.rollBars [2].rocketBlink ();
				Invoke ("resetProtect", 2);
				resetMagnent ();
				flyMode = 0;
			} else {
				fly ();
			}
		} else {
			// Horizontal speed is 4.9 divided by the cosine of the pitch (57.3 converts degrees to
			// radians), so a 30° slope gives about 5.66. It is applied only on the road after
			// start.
			moveSpeed = 4.9f;
			if (m_onRoad && start) {
				body.velocity = new Vector3 ((moveSpeed) / Mathf.Cos(rot/57.3f), body.velocity.y, 0);
			}

		}



	}

	/// <summary>
	/// Invoked when the rocket duration runs out.
	/// </summary>
	void stopFly()
	{
		flyMode = 2;
	}

	public 	void 		timeOver()
	{
		playerDie = true;
		body.velocity = new Vector3 (0, 0, 0);
		m_animator.SetBool ("timeOver", true);
		showReborn();
		resetMagnent ();
	}

	/// <summary>
	/// Passes the number of earlier reborn offers to the layer, then counts this one.
	/// </summary>
	void showReborn()
	{
		start = false;
		m_uiLayer.rebornLayer.SetActive (true);
		m_uiLayer.rebornLayer.GetComponent<RebornLayer> ().init (rebornTime);
		rebornTime++;
	}

	/// <summary>
	/// Revives the bike in rocket flight, which also gives protection and the magnet, and passes
	/// timeTotal − timeLeft to addTime. The again flag clears after 2 seconds.
	/// </summary>
	public 	void 		reborn()
	{
		start = true;
		playerDie = false;
		body.isKinematic = false;
			getRocket();
		m_animator.SetBool ("again", true);
		m_uiLayer.addTime(  m_uiLayer.timeTotal - m_uiLayer.timeLeft );
		Invoke ("resetState", 2f );
	}


	void resetState()
	{
		m_animator.SetBool ("again", false);
	}


	public	void		gameOver()
	{
		over = true;
		removeLoadCallBack ();
		SceneManager.LoadScene("GameOverScene" , LoadSceneMode.Additive); 
	}

	/// <summary>
	/// Turns the capsule colliders solid again, so obstacles once more cause a crash.
	/// </summary>
	void	resetProtect()
	{
		protect = false;
		protectRound.SetActive (false);

		CapsuleCollider[] _cols = GetComponents<CapsuleCollider> ();
		foreach (CapsuleCollider _col in _cols) {
			_col.isTrigger = false;
		}
	}

	void	resetMagnent()
	{
		magnent = false;
		if (magnentEffect != null) {
			Destroy (magnentEffect);
		}
		magnentEffect = null;
	}

	/// <summary>
	/// Spawns a missile _dis ahead at height _y; the warning uses that height's screen y.
	/// </summary>
	void	addMissile(float _y, float _dis, float _speed)
	{
		GameObject _missile = Instantiate (_missilePre);
		Missile _m = _missile.GetComponent<Missile> ();
		_m._speed = _speed;
		_missile.transform.parent = transform.parent;
		_missile.transform.position = new Vector3 (transform.position.x + _dis, _y, transform.position.z);
		Vector3 _screenPos=Camera.main.WorldToScreenPoint(new Vector3(transform.position.x, _y, transform.position.z));
		m_uiLayer.addMissleWarning (_screenPos.y, _missile);
		m_uiLayer.playeSound("1018");
	}

	void addCoinEffect(GameObject _coin)
	{
		GameObject 	_coinEffectNode = GameObject.Instantiate (_coinEffect);
		_coinEffectNode.transform.parent = _coin.transform.parent;
		_coinEffectNode.transform.position = _coin.transform.position;
	}

	void addRocketTransEffect()
	{
		m_uiLayer.playeSound ("1002");
		GameObject _preEffect = (GameObject)Resources.Load("Prefabs/smoke_high");
		GameObject _effect = GameObject.Instantiate(_preEffect);
		_effect.transform.parent = transform.parent;
		_effect.transform.position = transform.position + new Vector3 (1.5f, 0, 0);
		GameObject.Destroy(_effect, 1.2f);
	}

	void addPropEffect(GameObject coll)
	{
		m_uiLayer.playeSound ("1003");
		GameObject _preEffect = (GameObject)Resources.Load("Prefabs/jifen_daoju");
		GameObject _effect = GameObject.Instantiate(_preEffect);
		_effect.transform.parent = coll.transform.parent;
		_effect.transform.position = coll.transform.position;
		GameObject.Destroy(_effect, 0.5f);
	}

	/// <summary>
	/// Flight lasts 4 seconds plus the rocket skill, so a skill of 2 gives 6 seconds. Protection
	/// and the magnet are switched on with their pending end calls cancelled, so earlier pickups
	/// cannot end them mid-flight; they end when flyMode 2 finds clear ground.
	/// </summary>
	void	getRocket()
	{
		rollNum++;
		flyMode = 1;
		body.constraints  =  RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
		playerMc.SetActive (false);
		flyMc.SetActive (true);
		float _time = 4 + property[(int)PropertyType.kRocket];

		m_uiLayer.rollBars[2].show(-1 , 2);
		Invoke ("stopFly", _time);
		rocketTime += _time;
		Global.In ().checkTask (RocketTask, Mathf.RoundToInt(rocketTime));
		CancelInvoke ("resetProtect");
		protect = true;

		CapsuleCollider[] _cols = GetComponents<CapsuleCollider> ();
		foreach (CapsuleCollider _col in _cols) {
			_col.isTrigger = true;
		} 



		if (magnent) {
			CancelInvoke ("resetMagnent");
		} else {
			magnent = true;
		}
	}


	/// <summary>
	/// Dispatches on the tag of the object entered.
	/// </summary>
	void	OnTriggerEnter( Collider coll  )
	{
		if (coll.GetComponent<Collider> ().CompareTag ("coin")) {
			addCoinEffect (coll.gameObject);
			Coin _c = coll.gameObject.GetComponent<Coin> ();
			// A coin is worth its type value plus one.
			m_uiLayer.addCoin (((int)_c._coinType) + 1); 

			Destroy (coll.gameObject);

		} else if (coll.GetComponent<Collider> ().CompareTag ("Score")) {
			// 1000 points, raised by the score skill's percent. For example, 20 gives 1200.
			float _score = 1000 * (1 + property[(int)PropertyType.kScore] * 0.01f);

			m_uiLayer.addScore( (int)_score );
			addPropEffect( coll.gameObject );
			Destroy (coll.gameObject);
		} 
		else if (coll.GetComponent<Collider> ().CompareTag ("missile")) {
			// A missile kills only an unprotected, living bike; in every case except an
			// already-dead bike, the missile is destroyed.
			if (playerDie) {
				return;
			}
			else if( !protect ){
				addRocketTransEffect ();
				m_animator.SetBool ("Crash", true);
				playerDie = true;
				body.velocity = new Vector3(0,0,0);
				m_animator.SetBool ("reborn", false);
				Invoke ("showReborn", 1.5f);
				resetMagnent ();
			} else {
				addRocketTransEffect ();
			}

			Destroy (coll.gameObject);
		} else if (coll.GetComponent<Collider> ().CompareTag ("prop")) {
			Prop _prop = coll.GetComponent<Prop> ();
			// Random props are left untouched.
			if (_prop._type == Prop.PropType.kRandom) {
				return;
			}
			if (_prop._type != Prop.PropType.kMissile) {
				addPropEffect (coll.gameObject);
			}

			switch (_prop._type) {
			case Prop.PropType.kMagnent:
				// The magnet lasts 6 + skill + propertyAdd; skill 1 with prop level 2 gives 7.4
				// seconds. A repeat pickup cancels the old end and reuses the effect, and the bar
				// shows the time minus 3.
				float _time = 6 + property [(int)PropertyType.kMagnent] + propertyAdd;
				if (magnent) {
					m_uiLayer.rollBars [0].hide ();
					CancelInvoke ("resetMagnent");
				} else {
					magnent = true;
					GameObject _preEffect = (GameObject)Resources.Load ("Prefabs/MagnentEffect");
					magnentEffect = GameObject.Instantiate (_preEffect);
					magnentEffect.transform.parent = transform;
					magnentEffect.transform.localPosition = new Vector3 (0, 2.85f, 0);
				}
				rollNum++;
				m_uiLayer.rollBars [0].show (_time - 3, 0);
				MagnentTime += _time;

				Global.In ().checkTask (MagnentTask, Mathf.RoundToInt(MagnentTime));

				Invoke ("resetMagnent", _time);

				Destroy (coll.gameObject);
				break;
			case Prop.PropType.kRocket:
				getRocket ();
				Destroy (coll.gameObject);
				break;
			case Prop.PropType.kTime:
				// Adds 20 seconds plus the time skill plus the time upgrade level.
				m_uiLayer.addTime (20 + property [(int)PropertyType.kTime] + Global.In ().propLevel [(int)Global.PropertyEnum.pTime] );
				Destroy (coll.gameObject);
				break;
			case Prop.PropType.kProtect:
				// A repeat pickup only cancels the old end; the first pickup turns the colliders
				// into triggers.
				if (protect) {
					CancelInvoke ("resetProtect");
					m_uiLayer.rollBars [1].hide ();
				}
				else{
					CapsuleCollider[] _cols = GetComponents<CapsuleCollider> ();
					foreach (CapsuleCollider _col in _cols) {
						_col.isTrigger = true;
					}
				}

				protect = true;
				protectRound.SetActive (true);
				_time = 6 + property [(int)PropertyType.kProtect] + propertyAdd;
				rollNum++;
				m_uiLayer.rollBars [1].show (_time - 3, 1);
				ProtectTime += _time;
				Global.In ().checkTask (ProtectTask, Mathf.RoundToInt(ProtectTime));

				Invoke ("resetProtect", _time);
				Destroy (coll.gameObject);
				break;
			case Prop.PropType.kMissile:
				// Spawns one missile per entry of the prop's parallel height, distance and speed
				// arrays.
				for (int i = 0; i < _prop.missiles.Length; i++) {
					addMissile (_prop.missiles [i], _prop.distance[i], _prop.speed[i]);
				}
				Destroy (coll.gameObject);
				break;
			default:
				break;
			}
		} 
		else if (coll.GetComponent<Collider> ().CompareTag ("Spring")) {
			// Springs launch the bike at a vertical speed of 10.
			body.velocity = new Vector3 (moveSpeed, 10, 0);
		} 
		else{
			// Other tagged objects reached as triggers, as happens under protection, are replaced
			// by smoke; roads are ignored.
			if (coll.GetComponent<Collider> ().CompareTag ("Road")) {
				return;
			}
			else {
				GameObject _preEffect = (GameObject)Resources.Load("Prefabs/smoke_low");
				GameObject _effect = GameObject.Instantiate(_preEffect);
				_effect.transform.parent = coll.gameObject.transform.parent;
				_effect.transform.position = coll.gameObject.transform.position;
				GameObject.Destroy(_effect, 0.5f);
				Destroy (coll.gameObject);
			}
		}
	}

	void OnCollisionEnter(Collision coll)
	{
		if (playerDie) {
			return;
		}
		if (coll.collider.CompareTag ("Road")) {
			return;
		}
		// Pipes and buses do not kill once the player's x is past their centre.
		if (coll.collider.name.Contains ("pipe2") || coll.collider.name.Contains ("pipe3") || coll.collider.name.Contains ("bus") ) {
			if (transform.position.x > coll.collider.gameObject.transform.position.x) {
				Debug.Log ("OnCollisionEnter " + coll.collider.name);
				return;
			}
		}
		m_uiLayer.playeSound ("1001");
		GameObject _preEffect = (GameObject)Resources.Load("Prefabs/smoke_low");
		GameObject _effect = GameObject.Instantiate(_preEffect);
		_effect.transform.parent = coll.gameObject.transform.parent;
		_effect.transform.position = coll.gameObject.transform.position;
		GameObject.Destroy(_effect, 1.1f);
		// Any other solid non-road contact destroys the obstacle after 0.1 seconds and crashes the
		// bike, with the reborn offer 1.5 seconds later.
		GameObject.Destroy (coll.gameObject, 0.1f );

			Debug.Log ("playerDie because of : " + coll.collider.name);
			m_animator.SetBool ("Crash", true);
			playerDie = true;
			body.velocity = new Vector3(0,0,0);
			m_animator.SetBool ("reborn", false);
			Invoke ("showReborn", 1.5f);
			resetMagnent ();

	}

	void OnCollisionExit(Collision coll)
	{
	}

	void OnCollisionStay(Collision coll)
	{
	}
}
