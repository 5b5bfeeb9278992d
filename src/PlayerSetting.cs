/*
 * Bike selection and upgrade screen. Three bikes, ids 0 to 2, sit 5.77 units apart, and the camera
 * slides between them. Each bike's level is stored in PlayerPrefs as "unlock"+id, where 0 means
 * locked and 1 to 21 are owned levels. initProperty rebuilds every label, button and skill bar
 * from that stored level and Global's tables. It runs at start-up, at the end of each slide and
 * after every buy or upgrade.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerSetting : MonoBehaviour
{

    /// <summary>
    /// startMarker, endMarker, startTime and journeyLength describe the current camera slide, and
    /// move is true while one runs.
    /// </summary>
    private Vector3 startMarker;
    private Vector3 endMarker;
    private float startTime;
    private float journeyLength;
    /// <summary>
    /// Speed is in units per second, so a 5.77-unit slide takes about 0.38 s.
    /// </summary>
    private float speed = 15f;
    private bool move = false;

    public PreSetting m_presetting;
    /// <summary>
    /// This changes as soon as a slide starts, before the camera arrives.
    /// </summary>
    public int curShowPlayerId;
    public Image[] heads;

    public Image lockImage;                    // the lock image
    public Button playBtn;                     // the level button

    public Image inforPanle;                   // show skill information

    public Button btnLeft;                       // the left arrow
    public Button btnRight;                     // the right arrow


    public GameObject[] players;

    public Text playerLevelTxt;
    public GameObject _levelSp;

    private Camera _camera;                     //the main camera
    public Button buyBtn;
    public Button upGradeBtn;
    public Button maxBtn;
    public Text priceText;
    public Text coinPro;
    public Text scorePro;
    public ProgressBar[] progressBar;           // the progress bar
    public GameObject[] skillSp;
    // Use this for initialization
    void Start()
    {
        _camera = Camera.main;
        // Starts on the bike saved as in use. The camera is shifted 5.77 units per id from its
        // scene position to bring that bike into view, so bike 0 sits at the unshifted position.
        curShowPlayerId = Global.In().useBike;                              // current player
        for (int i = 0; i < 3; i++)
        {
            heads[i].gameObject.SetActive(i == curShowPlayerId);
        }
        initProperty(curShowPlayerId);
        btnState();

        _camera.transform.position = _camera.transform.position+new Vector3(5.77f*Global.In().useBike,0,0);

    }

    void btnState()
    {
        // The arrows hide at the ends: there is no left arrow on bike 0 and no right arrow on bike
        // 2.
        if (curShowPlayerId == 0)
        {                                      // skate bike
            btnLeft.gameObject.SetActive(false);
            btnRight.gameObject.SetActive(true);
        }
        else if (curShowPlayerId == 1)
        {                                 // rogue bike
            btnLeft.gameObject.SetActive(true);
            btnRight.gameObject.SetActive(true);
        }
        else
        {                                                         //dirt bike
            btnRight.gameObject.SetActive(false);
            btnLeft.gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (move)
        {
            // fracJourney grows from 0 to 1 over the slide. After 0.2 s it is 0.2 * 15 / 5.77,
            // about 0.52.
            float distCovered = (Time.time - startTime) * speed;
            float fracJourney = distCovered / journeyLength;
            // On the frame the slide completes, the heads, arrows, lock, play button and
            // properties are refreshed for the new bike. Until then they still show the previous
            // one.
            if (fracJourney >= 1)
            {
                for (int i = 0; i < 3; i++)
                {
                    heads[i].gameObject.SetActive(i == curShowPlayerId);
                }
                move = false;
                btnState();
                playBtn.gameObject.SetActive(PlayerPrefs.GetInt("unlock"+curShowPlayerId)==1);              //can't play if level is 0
                lockImage.gameObject.SetActive(PlayerPrefs.GetInt("unlock" + curShowPlayerId) == 0);
                initProperty(curShowPlayerId);

            }
            // Vector3.Lerp clamps its fraction to 1, so the final frame places the camera exactly
            // on endMarker.
            _camera.transform.position = Vector3.Lerp(startMarker, endMarker, fracJourney);

        }
    }

    public void inforCallBack()
    {
        PreSetting.Instance.playeSound("1015");
        // Toggles the info panel and restarts a 3 s timer that closes it. CancelInvoke stops an
        // earlier timer from closing the panel early.
        inforPanle.gameObject.SetActive(!inforPanle.gameObject.activeSelf);
        CancelInvoke("closeInfor");
        Invoke("closeInfor",3.0f);
    }

    void closeInfor()
    {
        PreSetting.Instance.playeSound("1015");
        inforPanle.gameObject.SetActive(false);
    }


    // start to play
    public void startGame()
    {
        // Plays the highest unlocked level, except when unlockLevel is 9, where level 8 is played.
        Global.In().playMission = Global.In().unlockLevel;
        if (Global.In().unlockLevel == 9) Global.In().playMission = 8;
        PlayerPrefs.SetInt("playMission", Global.In().playMission);
        ADSdk.In().callFunc("hideIcon", null);
        PreSetting.Instance.playeSound("1015");
        Global.In().loadName = "GameScene";
        Application.LoadLevel("LoadingScene");

    }

    // choose left bike
    public void leftBtn()
    {
        // Ignored while a slide runs or on bike 0. curShowPlayerId changes at once, and the camera
        // follows over the next frames.
        if (move == false && curShowPlayerId > 0)
        {
            PreSetting.Instance.playeSound("1015");
            curShowPlayerId--;
            move = true;
            startMarker = _camera.transform.position;
            endMarker = _camera.transform.position - new Vector3(5.77f, 0, 0);
            startTime = Time.time;
            journeyLength = 5.77f;
        }
    }

    // choose right bike
    public void rightBtn()
    {
        // Mirrors leftBtn, bounded by the last bike, id 2.
        if (move == false && curShowPlayerId < 2)
        {
            PreSetting.Instance.playeSound("1015");
            curShowPlayerId++;
            move = true;
            startMarker = _camera.transform.position;
            endMarker = _camera.transform.position + new Vector3(5.77f, 0, 0);
            startTime = Time.time;
            journeyLength = 5.77f;
        }
    }

    /// <summary>
    /// Rebuilds the panel for _playerId from its stored level. An owned bike also becomes Global's
    /// useBike, so browsing onto an owned bike selects it, while a locked bike leaves the previous
    /// choice in place.
    /// </summary>
    private void initProperty(int _playerId)
    {
        inforPanle.gameObject.SetActive(false);
        for(int i=0;i<3;i++)
        {
            skillSp[i].SetActive(i == curShowPlayerId);
        }
        int playerLevel = PlayerPrefs.GetInt("unlock" + _playerId, 0);
        if (playerLevel == 0)
        {
            _levelSp.SetActive(false);
        }
        else
        {
            Global.In().useBike = _playerId;
            _levelSp.SetActive(true);
        }
        // The shown level is the stored level minus one. A freshly bought bike (stored 1) reads 0
        // and the top stored level 21 reads 20. A locked bike also reads 0.
        playerLevelTxt.text = (playerLevel == 0 ? playerLevel : playerLevel - 1).ToString();
        if (playerLevel == 0)
        {
            lockImage.gameObject.SetActive(true);
            playBtn.gameObject.SetActive(false);
        }
        else
        {
            lockImage.gameObject.SetActive(false);
            playBtn.gameObject.SetActive(true);
        }
        if (playerLevel == 0)
        {                       // player is locked
            // Locked bike 1 is priced at 50000 through the upgrade button, which upgradeTo routes
            // to buyPlayer. Other locked bikes show the buy button at 100.
            if (_playerId == 1)
            {                                 // can buy rogue 
                buyBtn.gameObject.SetActive(false);
                upGradeBtn.gameObject.SetActive(true);
                upGradeBtn.enabled = true;
                priceText.text = "50000";
            }
            else
            {                                                              // diamonds to buy
                buyBtn.gameObject.SetActive(true);
                upGradeBtn.gameObject.SetActive(false);
                priceText.text = "100";
            }
            priceText.gameObject.SetActive(true);
            maxBtn.gameObject.SetActive(false);
        }
        else
        {
            buyBtn.gameObject.SetActive(false);
            // Only at stored level 21 is the upgrade button replaced by maxBtn.
            if (playerLevel == 21)
            {                                                  // max level
                upGradeBtn.enabled = false;
                upGradeBtn.gameObject.SetActive(false);
                maxBtn.gameObject.SetActive(true);
                priceText.gameObject.SetActive(false);
            }
            else
            {                                                                // upgrade 

                upGradeBtn.gameObject.SetActive(true);
                maxBtn.gameObject.SetActive(false);
                priceText.gameObject.SetActive(true);
                upGradeBtn.enabled = true;
                // The next price is costGold at stored level minus one, so stored 3 shows
                // costGold[2].
                priceText.text = Global.In().costGold[playerLevel - 1] + "";
            }
        }
        int skillId = Global.In().getSkillType(curShowPlayerId,0);
        // The skill tables use the same zero-based index as the shown level. A locked bike is
        // clamped to 0 and so previews its first-level values.
        int id = playerLevel-1;
        if (id < 0) id = 0;
        // The fill is a percentage of the skill's maximum: a current value of 30 against a max of
        // 120 targets 25. setNum shows the raw value and setImage picks the icon by skill type.
        progressBar[0].setTargetValue(Global.In().getSkillNow(curShowPlayerId, skillId, id) * 100f / Global.In().getSkillMax(curShowPlayerId, skillId));
        progressBar[0].setNum(Global.In().getSkillNow(curShowPlayerId, skillId, id));
        progressBar[0].setImage(skillId);
        // The second bar repeats the same steps for the bike's second skill slot.
        skillId = Global.In().getSkillType(curShowPlayerId, 1);
        progressBar[1].setTargetValue(Global.In().getSkillNow(curShowPlayerId, skillId, id) * 100f / Global.In().getSkillMax(curShowPlayerId, skillId));
        progressBar[1].setNum(Global.In().getSkillNow(curShowPlayerId, skillId, id));
        progressBar[1].setImage(skillId);

        // The gold and score skill types are shown as the coin and score bonus percentages.
        coinPro.text = "+"+Global.In().getSkillNow(_playerId, (int)Player.PropertyType.kGold, id) + "%";
        scorePro.text = "+" + Global.In().getSkillNow(_playerId, (int)Player.PropertyType.kScore, id) + "%";

    }

    //upgrade player level by spend coin
    public void upgradeTo()
    {
        // A locked bike (stored 0) goes to buyPlayer, so one button both buys and upgrades.
        int playerLevel = PlayerPrefs.GetInt("unlock" + curShowPlayerId, 0);
        if (playerLevel == 0)
        {
            buyPlayer();
            return;
        }
        // At stored level 3 the cost is costGold[2]. On success the level becomes 4, is saved and
        // the panel is rebuilt. An upgrade effect is then spawned at the bike and destroyed after
        // 1.5 s. Too little gold opens PreSetting's coin purchase.
        if (Global.In().goldNum >= Global.In().costGold[playerLevel - 1])
        {
            PreSetting.Instance.playeSound("1012");
            m_presetting.costCoin(Global.In().costGold[playerLevel - 1]);
            playerLevel++;
            PlayerPrefs.SetInt("unlock" + curShowPlayerId, playerLevel);
            initProperty(curShowPlayerId);

            GameObject upgradeEffect = (GameObject)Resources.Load("Effects/Common/bike/jineng_shengji");
            GameObject upgradeObj = Instantiate(upgradeEffect);
            upgradeObj.transform.parent = players[curShowPlayerId].transform.parent;
            upgradeObj.transform.position = players[curShowPlayerId].transform.position;
            Destroy(upgradeObj,1.5f);

        }
        else
        {
            PreSetting.Instance.buyCoin();
        }
    }

    // by gold or diamonds
    public void buyPlayer()
    {
        // The rogue branch charges 50000 gold, and the other branch charges 100 diamonds and
        // writes unlock2. Each sets the stored level to 1 and refreshes the panel before charging.
        // A shortfall opens the matching purchase screen.
        if (curShowPlayerId == 1)
        {// rogue
            if (Global.In().goldNum >= 50000)
            {
                PreSetting.Instance.playeSound("1014");
                PlayerPrefs.SetInt("unlock1", 1);
                initProperty(1);
                m_presetting.costCoin(50000);
            }
            else
            {
                PreSetting.Instance.buyCoin();
            }
        }
        else
        {
            if (Global.In().diamondNum >= 100)
            {
                PreSetting.Instance.playeSound("1014");
                PlayerPrefs.SetInt("unlock2", 1);
                initProperty(2);
                m_presetting.costDiamond(100);
            }
            else
            {
                PreSetting.Instance.buyDiamonds();
            }
        }
    }
}
