/*
 * Drives the pre-game menu: a row of tab buttons switches which panels are shown, and the same
 * object keeps the gold and diamond counters, sound-effect playback and background-music mute in
 * step with the shared Global state and PlayerPrefs. Awake publishes the component through the
 * static Instance, which other menu scripts use to play sounds and change currency, so it must run
 * before their calls. Start scales the purchase panels, wires the tab buttons, handles a one-time
 * reward from the ad SDK and starts the limit-task timer. Update animates the tab buttons, counts
 * frames and routes the Escape key.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PreSetting : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and read by Setting, PropSetting and TimeGift; a later awakening instance
    /// overwrites it.
    /// </summary>
    public static PreSetting Instance;
    public Image[] btn;
    public Material _material;
    public GameObject iconGift;
    public GameObject inputSetting;
    /// <summary>
    /// Index into btn of the highlighted tab; it starts at 0, matching Start, which leaves btn[0]
    /// with its assigned sprite and turns the other tabs yellow.
    /// </summary>
    private int m_selectedBtn;
    public MusicPlayer soundCtr;
    public UnityEngine.Sprite greenSp;
    public UnityEngine.Sprite yellowSp;
    //in game configure
    public Image m_playerSetPanle;

    public GameObject players;

    //prop shared
    public GameObject sharedPart;
    public GameObject propPanel;
    public GameObject taskPanel;
    public GameObject levelPanel;
    public LimitTask _limit;
    //buy panels
    public GameObject m_buyGoldPanle;
    public GameObject m_buyDiamond;
    public Text goldText;
    public Text diamondText;
    //setting
    public Setting m_setPanle;
    //about fps
    private double lastInterval;
    private int frames = 0;
    private float fps;

    public AudioSource _bgMusic;
    public GameObject noDiamond;


    /// <summary>
    /// Index of the tab button sliding left toward x = -25, or -1 when none is moving; m_moveOutId
    /// does the same for a slide right toward x = 0.
    /// </summary>
    private int m_moveInId = -1;
    private int m_moveOutId = -1;

    // Use this for initialization
    private void Awake()
    {
        Instance = this;
        // Tasks are read only while the startApp flag is set; TaskLayer.Start makes the same
        // check.
        if (Global.In().startApp)
        {
            Global.In().readTasks();
        }
    }

    /// <summary>
    /// Plays only when effectOn is exactly 1; any other value keeps effects silent.
    /// </summary>
    public void playeSound(string _soundId)
    {
        if (Global.In().effectOn == 1)
        {
            soundCtr.Play(_soundId);
        }
    }

    private void Start()
    {
        // The purchase panels are scaled to fit a 900x550 reference while keeping their aspect.
        // For example, a 1920x1080 rect gives ratios of about 2.13 and 1.96, and the smaller
        // value, 1.96, is used so the panel fits both ways.
        Vector2 _uiSize = new Vector2(gameObject.GetComponent<RectTransform>().rect.width, gameObject.GetComponent<RectTransform>().rect.height);
        float _xRatio = _uiSize.x / 900.0f;
        float _yRatio = _uiSize.y / 550.0f;
        float _ratio = Mathf.Min(_xRatio, _yRatio);
        m_buyDiamond.transform.localScale = new Vector3(_ratio, _ratio, 1);
        m_buyGoldPanle.transform.localScale = new Vector3(_ratio, _ratio, 1);

        // The gift icon is visible only if the SDK reports that an icon is available.
        iconGift.SetActive(ADSdk.In().callFuncReturn("hasIcon"));
        Debug.Log("presetting start ");
        // Input settings appear only in unlockVersion builds, which also draw the fps counter.
        inputSetting.SetActive(Global.In().unlockVersion);
        for (int i = 0; i < btn.Length; i++)
        {
            // Every tab routes its click to btnsCallBack. Every tab except the first starts
            // yellow.
            EventTriggerListener.Get(btn[i].gameObject).onClick = btnsCallBack;
            if (i > 0)
            {
                btn[i].sprite = yellowSp;
            }
        }
        goldText.text = Global.In().goldNum.ToString();
        diamondText.text = Global.In().diamondNum.ToString();
        // Background music starts muted when the saved bgMusicOn flag is 0.
        _bgMusic.mute = Global.In().bgMusicOn == 0;
        // The tutorial check runs half a second after Start.
        Invoke("showTutorial",0.5f);
        // firstPreSetting is checked once per run, and only that first visit asks the SDK for a
        // reward count.
        if (Global.In().firstPreSetting)
        {
            // The SDK returns an int. A value of 10 or more is granted as that many diamonds; for
            // example, 15 adds 15 through costDiamond(-15). Any positive value restarts the limit
            // task with init, while zero or a negative value only checks it.
            int _index=ADSdk.In().callFuncInt("closeService");
            Debug.Log("_index   ========  " + _index);
            if (_index > 0)
            {
                if (_index >= 10)
                {
                    ADSdk.In().callFuncStr("ShowToast", "getReward" + _index);
                    Instance.playeSound("1015");
                    costDiamond(-_index);
                }

              _limit.init();
            }
            else
            {
                _limit.checkIsOn();
            }
            // Cleared so that later visits to this menu in the same run skip the SDK query.
            Global.In().firstPreSetting = false;
        }
        else
        {
            _limit.checkIsOn();
        }
        // On the first run on a device, the limit task is initialised and a start stamp from
        // getNowTime is saved under lastTime.
        if (PlayerPrefs.GetInt("firstRunLimit", 0) == 0)
        {
            Debug.Log("firstRunLimit   ========  ");
             _limit.init();
             PlayerPrefs.SetInt("lastTime", getNowTime());
             PlayerPrefs.SetInt("firstRunLimit",1);
        }
    }

    
    /// <summary>
    /// Fixed reference point that getNowTime counts from, parsed once per instance.
    /// </summary>
    DateTime dt = DateTime.ParseExact("2016 12 01", "yyyy MM dd", null);
    /// <summary>
    /// Seconds since the reference point, truncated to int so the value fits PlayerPrefs.SetInt.
    /// </summary>
    private int getNowTime()
    {
        return (int)((DateTime.Now - dt).TotalSeconds);
    }


    private void showTutorial()
    {
        // Runs once ever. After the player has played at least once, the flag is saved, the level
        // tab btn[4] is selected and that panel's tutorial starts.
        if (PlayerPrefs.GetInt("showLevelTutorial", 0) == 0 && PlayerPrefs.GetInt("playTimes", 0) >= 1)
        {
            PlayerPrefs.SetInt("showLevelTutorial", 1);
            Debug.Log(" in show " + PlayerPrefs.GetInt("showLevelTutorial", 0));
            btnsCallBack(btn[4].gameObject);
            levelPanel.GetComponent<LevelPanel>().showTutorial();
        }
    }

    /// <summary>
    /// Shows the SDK icon when one is available; otherwise the gift icon is hidden.
    /// </summary>
    public void iconCallBack()
    {
        if (ADSdk.In().callFuncReturn("hasIcon"))
        {
            ADSdk.In().callFunc("showIcon", 1, 0f, 0f);
            ADSdk.In().callFuncStr("ShowToast", "showIcon");
        }
        else
        {
            iconGift.SetActive(false);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // The fps value is resampled every updateInterval seconds; for example, 31 frames over
        // 0.52 s gives about 59.6.
        if (Global.In().unlockVersion)
        {
            frames++;
            float time = Time.realtimeSinceStartup;
            if (time > lastInterval + updateInterval)
            {
                fps = (float)(frames / (time - lastInterval));
                frames = 0;
                lastInterval = time;
            }
        }
        // Escape closes the topmost purchase panel first, diamonds before gold (closing gold also
        // hides noDiamond), and only asks the SDK for its exit ad when neither is open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (m_buyDiamond.activeSelf)
            {
                m_buyDiamond.SetActive(false);
            }
            else if (m_buyGoldPanle.activeSelf)
            {
                m_buyGoldPanle.SetActive(false);
                noDiamond.SetActive(false);
            }
            else
            {
                ADSdk.In().callFunc("showExitAD");
            }
        }
        // The slide moves 2 units per frame via Translate. Once anchoredPosition passes the target
        // it is clamped there and the id is reset to -1 so the slide stops.
        if (m_moveInId != -1)
        {
            btn[m_moveInId].rectTransform.Translate(Vector3.left * 2);
            if (btn[m_moveInId].rectTransform.anchoredPosition.x <= -25)
            {
                btn[m_moveInId].rectTransform.anchoredPosition = new Vector2(-25, btn[m_moveInId].rectTransform.anchoredPosition.y);
                m_moveInId = -1;
            }
        }
        if (m_moveOutId != -1)
        {
            btn[m_moveOutId].rectTransform.Translate(new Vector3(1, 0, 0) * 2);
            if (btn[m_moveOutId].rectTransform.anchoredPosition.x >= 0)
            {
                btn[m_moveOutId].rectTransform.anchoredPosition = new Vector2(0, btn[m_moveOutId].rectTransform.anchoredPosition.y);
                m_moveOutId = -1;
            }
        }
    }

    /// <summary>
    /// Subtracts and saves, so a negative amount adds, as in Start and TimeGift.
    /// PropSetting.upgrade compares the balance before calling costCoin.
    /// </summary>
    public void costDiamond(int _num)
    {
        Global.In().diamondNum -= _num;
        diamondText.text = Global.In().diamondNum.ToString();
        PlayerPrefs.SetInt("diamondNum", Global.In().diamondNum);
    }

    /// <summary>
    /// Same as costDiamond, but for gold under the goldNum key.
    /// </summary>
    public void costCoin(int _num)
    {
        Global.In().goldNum -= _num;
        goldText.text = Global.In().goldNum.ToString();
        PlayerPrefs.SetInt("goldNum", Global.In().goldNum);
    }

    /// <summary>
    /// Opens the gold purchase panel; PropSetting.upgrade calls this when the player cannot pay.
    /// </summary>
    public void buyCoin()
    {
        Instance.playeSound("1015");

        m_buyGoldPanle.SetActive(true);
    }

    public void buyDiamonds()
    {
        Instance.playeSound("1015");
        m_buyDiamond.SetActive(true);
    }


    public void hideObj(GameObject _obj)
    {
        _obj.SetActive(false);
    }

    /// <summary>
    /// Clicking the already selected tab does nothing, not even a sound.
    /// </summary>
    public void btnsCallBack(GameObject go)
    {
        if (btn[m_selectedBtn].gameObject == go)
        {
            return;
        }
        playeSound("1010");
        int _cur = m_selectedBtn;
        // Tab 3 submits the stored maxScore and opens the leaderboard, then returns before the
        // selection changes, so the highlight and panels stay as they were.
        for (int i = 0; i < btn.Length; i++)
        {
            if (btn[i].gameObject == go)
            {
                if (i == 3)
                {
                    ADSdk.In().callFunc("submitScore", PlayerPrefs.GetInt("maxScore", 0));
                    ADSdk.In().callFunc("showLeaderboard");              
                    return;
                }
            }
        }

        // The clicked tab turns green and slides to x = 0, the previous tab turns yellow and
        // slides to x = -25, and any other tab is only recoloured.
        for (int i = 0; i < btn.Length; i++)
        {
            if (btn[i].gameObject == go)
            {
                btn[i].sprite = greenSp;
                m_selectedBtn = i;
                m_moveOutId = i;
            }
            else
            {
                btn[i].sprite = yellowSp;
                if (i == _cur)
                {
                    m_moveInId = i;
                }
            }
        }
        // Each tab shows its own panel set: tab 0 shows player settings with the shared part and
        // players; tab 1 shows the prop panel with the shared part and players; tab 2 shows tasks;
        // tab 4 shows levels; any other index shows the settings panel.
        if (m_selectedBtn == 0)
        {
            m_playerSetPanle.gameObject.SetActive(true);
            sharedPart.SetActive(true);
            players.SetActive(true);
            propPanel.SetActive(false);
            m_setPanle.gameObject.SetActive(false);
            taskPanel.SetActive(false);
            levelPanel.SetActive(false);
        }
        else if (m_selectedBtn == 1)
        {
            m_playerSetPanle.gameObject.SetActive(false);
            sharedPart.SetActive(true);
            propPanel.SetActive(true);
            players.SetActive(true);
            m_setPanle.gameObject.SetActive(false);
            taskPanel.SetActive(false);
            levelPanel.SetActive(false);
        }
        else if (m_selectedBtn == 2)
        {
            m_playerSetPanle.gameObject.SetActive(false);
            sharedPart.SetActive(false);
            propPanel.SetActive(false);
            players.SetActive(false);
            m_setPanle.gameObject.SetActive(false);
            taskPanel.SetActive(true);
            levelPanel.SetActive(false);
        }
        else if (m_selectedBtn == 3)
        {
        }
        else if (m_selectedBtn == 4)
        {
            m_playerSetPanle.gameObject.SetActive(false);
            sharedPart.SetActive(false);
            propPanel.SetActive(false);
            players.SetActive(false);
            m_setPanle.gameObject.SetActive(false);
            taskPanel.SetActive(false);
            levelPanel.SetActive(true);
        }
        else
        {
            m_playerSetPanle.gameObject.SetActive(false);
            sharedPart.SetActive(false);
            propPanel.SetActive(false);
            players.SetActive(false);
            m_setPanle.gameObject.SetActive(true);
            taskPanel.SetActive(false);
            levelPanel.SetActive(false);
        }
    }

    public void closeNodiamond()
    {
        noDiamond.SetActive(false);
    }

    //about fps
    public float updateInterval = 0.5F;
    /// <summary>
    /// The style is reused on every OnGUI call, so the fps text is drawn as a 40-point label near
    /// the top-left corner.
    /// </summary>
    private GUIStyle labelStyle = new GUIStyle();

    private void OnGUI()
    {
        if (Global.In().unlockVersion)
        {
            labelStyle.fontSize = 40;

            GUI.Label(new Rect(100, 10, 200, 100), " " + fps.ToString("f2"), labelStyle);
        }
    }
}
