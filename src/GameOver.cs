/*
 * Builds the end-of-run screen. Start saves task progress, counts plays and rating prompts,
 * applies the coin and score multipliers to the run totals, banks coins and any new best score in
 * PlayerPrefs, and picks a layout: rating prompt, ad beside the buttons, or plain. delayAdd,
 * delayAddScore and Update then share startNum, nowNum, endNum and rollText to roll the shown
 * score, then the shown coins, from the raw totals up to the multiplied ones. WatchCallBack reuses
 * the same roll for the doubled video reward, and the button handlers report the finished level
 * and load a scene through LoadingScene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameOver : MonoBehaviour
{
    public GameObject noAd;
    public GameObject hasAd;
    public GameObject hasAdBtn;
    public GameObject vedioBtn;
    public Text txtAn;
    public GameObject txtAnGo;
    public Text scoreTxt1;
    public Text coinTxt1;
    public Text meterTxt;
    public Text scoreTxt2;

    public Text coinTxt2;
    public Text meterTxt1;
    public Text coinTxt;
    public Text scoreTxt;
    public Button hasAdNext;
    public Button noAdNext;
    int _coin;
    int _score;

    float coinMutil;
    float scoreMutil;
    int startNum;
    int endNum;
    int nowNum;
    /// <summary>
    /// Text that Update is currently rolling; null means no roll is running.
    /// </summary>
    public Text rollText;
    /// <summary>
    /// Set once the score step has finished or been skipped, so that the end of the coin roll does
    /// not schedule delayAddScore again.
    /// </summary>
    bool scoreAdded;
    /// <summary>
    /// Frame counter that lets Update advance the roll only on every fourth frame.
    /// </summary>
    int _time;

    public GameObject RateLayer;

    /// <summary>
    /// Base coin multiplier indexed by Player.Instance.coinLevel, so that level has to be 0 to 4.
    /// </summary>
    float[] coinLevel = {1, 1.25f, 1.5f, 1.75f, 2};

    void Start()
    {

        // Writes this run's task progress to the database before the rewards are worked out.
        Global.In().saveTask();
        PlayerPrefs.SetInt("playTimes", PlayerPrefs.GetInt("playTimes", 0) + 1);
        bool hasVedio = false;

        // The rewarded video is offered only while fewer than five videos have been played; after
        // that the SDK is not asked at all.
        int vedioPlayTimes = PlayerPrefs.GetInt("vedioPlayTimes", 0);

        if (vedioPlayTimes < 5)
        {
            hasVedio = ADSdk.In().callFuncReturn("hasVedio", null);
        }

        vedioBtn.SetActive(hasVedio);


        Player.Instance.m_uiLayer.m_gameOver = this;

        bool showRate = false;
        // commentCount is -1 once the player has rated (see rate), and then the prompt never
        // appears again.
        if(Global.In().commentCount != -1)
        {
            PlayerPrefs.SetInt("commentCount", ++Global.In().commentCount);
            // Fires on the 3rd counted game over and on every 5th one after it: counts 3, 8, 13,
            // 18 and so on.
            if (Global.In().commentCount == 3 || (Global.In().commentCount > 3 && (Global.In().commentCount - 3) % 5 == 0))
            {
                showRate = true;
            }
        }

        // Example: coin level 2, a gold skill of 50 and goldDouble = 1 gives 1.5 + 0.5 + 0 = 2.0.
        coinMutil = coinLevel[Player.Instance.coinLevel] + Player.Instance.property[(int)Player.PropertyType.kGold] * 0.01f + (Player.Instance.goldDouble - 1);

        // Coins are banked at once at the multiplied value, so the roll animation later only
        // changes what is shown. Example: 100 coins at 1.5 gives 150 added to goldNum.
        _coin = (int)(Player.Instance.m_uiLayer.coinNum * coinMutil);

        // Runs half a second later, after the layout code below has set which Text objects coinTxt
        // and scoreTxt point to.
        Invoke("delayAdd", 0.5f);
        Global.In().goldNum += _coin;

        PlayerPrefs.SetInt("goldNum", Global.In().goldNum);

        // Example: a score skill of 50 and scoreDouble = 2 gives 1 + 0.5 + 1 = 2.5.
        scoreMutil = 1 + Player.Instance.property[(int)Player.PropertyType.kScore] * 0.01f + Player.Instance.scoreDouble - 1 ;

        _score = (int)(Player.Instance.m_uiLayer.score * scoreMutil);

        // The best score is compared using the multiplied score, and a new best is also sent to
        // the SDK's submitScore.
        if (_score > PlayerPrefs.GetInt("maxScore"))
        {
            PlayerPrefs.SetInt("maxScore", _score);
            ADSdk.In().callFunc("submitScore", new object[] { PlayerPrefs.GetInt("maxScore") });
        }
        if (showRate)
        {
            RateLayer.SetActive(true);
            hasAd.SetActive(false);
            hasAdBtn.SetActive(false);
            // Points scoreTxt and coinTxt at the fields of the visible layout, because delayAdd,
            // delayAddScore and WatchCallBack animate whatever these refer to.
            scoreTxt = scoreTxt2;
            coinTxt = coinTxt2;

            meterTxt.text = Player.Instance.m_uiLayer.meter.ToString();
        }
        else
        {
            Global.In().gameTimes ++;

            // gameTimes rises only when the rating prompt is not shown, so diff alternates between
            // those game overs.
            bool diff = Global.In().gameTimes % 2 == 0;


            float _startx = -1;
            // The ad is 280 units wide in a 720-high reference, scaled to pixels. At 1280x720 this
            // gives _adW = 280 and _wLeft = 1000.
            float _adW = 280 * (Screen.height / 720.0f);
            float _btnW = 0;
            float _fixX = 0.7222222f;
            float _wLeft = Screen.width - _adW;

            // Wanted width of the button block, 0.7222222 * 1.28 of the screen height; about 665.6
            // pixels at 720 high.
            float _w = Screen.height * _fixX * 1.28f;
            float _hasAdPosX = -140f * (720.0f / Screen.height);
            float _hasAdBtnX = Screen.width * (720.0f / Screen.height) / 2f;

            Debug.Log("_wLeft " + _wLeft + " _w " + _w);
            // If the block and the ad fit side by side, the pair is centered; otherwise the block
            // fills the space left of the ad from the left edge. At 1280x720, 1000 >= 665.6, so
            // _btnW = 0.52 and _startx = (640 - 472.8) / 1280 ≈ 0.13.
            if(_wLeft >= _w)
            {
                _btnW = _w / Screen.width;
                _startx = (Screen.width * 0.5f - (_w + _adW) * 0.5f) / Screen.width;   
            }
            else
            {
                _btnW = _wLeft / Screen.width;
                _startx = 0f;
            }

            // Both values are turned from pixels into 720-high canvas units. At 1280x720,
            // _hasAdBtnX = (0.13 + 0.26) * 1280 ≈ 500, the block's center from the left, and
            // _hasAdPosX = 1280 - (0.65 * 1280 + 140) ≈ 307, the ad's center from the right.
            _hasAdPosX = (1f - ((_startx + _btnW) * Screen.width + _adW * 0.5f)/ Screen.width) *  Screen.width * (720.0f / Screen.height);
            _hasAdBtnX = (_startx+ _btnW*0.5f) * Screen.width * (720.0f / Screen.height);

            Debug.Log("_startx "+ _startx + " _adW "+ _btnW + " _hasAdBtnX " + _hasAdBtnX + " _hasAdPosX " + _hasAdPosX);
            // Widths and start are passed as fractions of the screen width; the SDK's return
            // decides between the ad layout and the plain one.
            bool hasBanner = ADSdk.In().callFuncReturn("showNativeAndInter", new object[] { diff, _btnW, _fixX,_startx,-1f });
            if (hasBanner)
            {
                noAd.SetActive(false);
                scoreTxt = scoreTxt1;
                coinTxt = coinTxt1;

                meterTxt1.text = Player.Instance.m_uiLayer.meter.ToString();
                RectTransform btnRect = hasAdBtn.GetComponent<RectTransform>();
                btnRect.anchoredPosition = new Vector2(_hasAdBtnX, btnRect.anchoredPosition.y);

                RectTransform adRect  = hasAd.GetComponent<RectTransform>();
                adRect.anchoredPosition = new Vector2(-_hasAdPosX, adRect.anchoredPosition.y);
            }
            else
            {
                hasAd.SetActive(false);
                hasAdBtn.SetActive(false);
                scoreTxt = scoreTxt2;
                coinTxt = coinTxt2;

                meterTxt.text = Player.Instance.m_uiLayer.meter.ToString();
            }
        }

        // The texts start at the raw, unmultiplied totals that the rolls then count up from.
        coinTxt.text = Player.Instance.m_uiLayer.coinNum.ToString();
        scoreTxt.text = Player.Instance.m_uiLayer.score.ToString();

        // Next is enabled only when the mission after this one is already unlocked and the current
        // mission is below 8.
        if (Global.In().playMission < Global.In().unlockLevel && Global.In().playMission < 8)
        {
            hasAdNext.interactable = true;
            noAdNext.interactable = true;
        }
        else
        {
            hasAdNext.interactable = false;
            noAdNext.interactable = false;
        }
    }

    void score()
    {
    }

    void delayAdd()
    {
        // Only a multiplier above 1 gets a score roll. Otherwise the coin step follows after one
        // second; after a score roll, Update schedules it instead.
        if (scoreMutil > 1)
        {
            Player.Instance.m_uiLayer.playAddCoinSound(true);
            rollText = scoreTxt;
            txtAnGo.transform.position = rollText.transform.position;
            txtAn.gameObject.SetActive(true);
            txtAn.text = "x" + scoreMutil.ToString();
            startNum = Player.Instance.m_uiLayer.score;
            nowNum = startNum;
            // Target is the multiplied score that Start computed.
            endNum = _score;

        } else
        {
            Invoke("delayAddScore", 1f);
        }
    }

    void delayAddScore()
    {
        txtAn.gameObject.SetActive(false);
        scoreAdded = true;
        if (coinMutil > 1)
        {
            rollText = coinTxt;
            txtAnGo.transform.position = rollText.transform.position;
            txtAn.text = "x" + coinMutil.ToString();
            txtAn.gameObject.SetActive(true);
            startNum = Player.Instance.m_uiLayer.coinNum;
            nowNum = startNum;
            // Works out the same multiplied coin total as _coin in Start.
            endNum = (int)(Player.Instance.m_uiLayer.coinNum * coinMutil);
            Player.Instance.m_uiLayer.playAddCoinSound(true);
			
        }
    }

    void Update()
    {
        if (rollText != null)
        {
            _time++;
            if (_time % 4 != 0)
            {
                return;
            }

            int _step = 0;
            // The step is 1 for gaps under 20, otherwise a tenth of the gap, so a large roll ends
            // in about ten steps (forty frames). Example: 100 to 250 moves 15 per step.
            if (endNum - startNum < 20)
            {
                _step = 1;
            }
            else
            {
                _step =(int) ((endNum - startNum) * 0.1f);
            }

            nowNum +=  _step;
            // Clamps the last step so the text lands exactly on endNum, then ends the roll and its
            // sound.
            if (nowNum >= endNum)
            {
                nowNum = endNum;
                rollText.text = nowNum.ToString();
                rollText = null;

                Player.Instance.m_uiLayer.playAddCoinSound(false);
                // After the score roll this schedules the coin roll; after the coin roll
                // scoreAdded is already true, so nothing more is scheduled.
                if (!scoreAdded)
                    Invoke("delayAddScore", 1.5f);
            }
            else
                rollText.text = nowNum.ToString();
        }
    }

    public void mainMenu()
    {
        Player.Instance.m_uiLayer.playeSound("1015");
        Global.In().loadName = "PreSettingScene";
        SceneManager.LoadScene("LoadingScene");
        // Resets the time scale to normal before the next scene starts.
        Time.timeScale = 1;
        ADSdk.In().callFuncStr("finishLevel", "level" + Global.In().playMission);
    }

    public void restart()
    {
        Player.Instance.m_uiLayer.playeSound("1015");
        Global.In().loadName = "GameScene";
        SceneManager.LoadScene("LoadingScene");
        Time.timeScale = 1;
        ADSdk.In().callFuncStr("finishLevel", "level" + Global.In().playMission);
    }

    public void next()
    {
        Player.Instance.m_uiLayer.playeSound("1015");
        // The level is reported with the mission number from before the increment.
        ADSdk.In().callFuncStr("finishLevel", "level" + Global.In().playMission);
        Global.In().playMission++;

        Global.In().loadName = "GameScene";
        SceneManager.LoadScene("LoadingScene");
        Time.timeScale = 1;
    }

    public void playVedio()
    {
        Player.Instance.m_uiLayer.playeSound("1015");
        ADSdk.In().callFunc("playVedio", null);
        vedioBtn.SetActive(false);
        // Counted so that Start stops offering the video after five plays.
        int vedioPlayTimes = PlayerPrefs.GetInt("vedioPlayTimes", 0);

        PlayerPrefs.SetInt("vedioPlayTimes", vedioPlayTimes+1);
    }

    public void WatchCallBack()
    {
        txtAn.gameObject.SetActive(false);
        rollText = coinTxt;
        txtAn.rectTransform.position = rollText.rectTransform.position;
        txtAn.text = "x2";
        txtAn.gameObject.SetActive(true);
        // Rolls the coin text from _coin to twice _coin and banks _coin once more, doubling the
        // reward Start already added. Example: 150 shown becomes 300.
        startNum = _coin;
        nowNum = startNum;
        endNum = _coin * 2;
        Global.In().goldNum += _coin;

        PlayerPrefs.SetInt("goldNum", Global.In().goldNum);
    }

    public void closeRate()
    {
        RateLayer.SetActive(false);
    }

    public void rate()
    {
        RateLayer.SetActive(false);
        // Rating grants 20 diamonds, and commentCount becomes -1 in memory and in PlayerPrefs so
        // Start never prompts again.
        Global.In().diamondNum += 20;
        PlayerPrefs.SetInt("diamondNum", Global.In().diamondNum);
        ADSdk.In().callFunc("rate", null);
        Global.In().commentCount = -1;
        PlayerPrefs.SetInt("commentCount", -1);
    }

}
