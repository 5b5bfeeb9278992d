/*
 * Offers an optional ad-backed gift before a run starts. playAd asks the ad SDK to play the gift
 * ad. WatchCallBack swaps the ad prompt for the play button and reveals one random reward.
 * playGame hides the layer and hands control to Player.startGame. Rewards are written straight
 * into Player and its UI layer, so they apply to the run that follows.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftLayer : MonoBehaviour
{

    public GameObject priseBg;
    public GameObject coinSp;
    public GameObject timeSp;
    public GameObject scoreSp;
    public GameObject boxSp;
    public Text priseNum;
    public GameObject showAd;
    public GameObject playBtn;

    // Use this for initialization
    void Start()
    {
        ADSdk.In().callFuncStr("ShowToast", "showGift");
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void playAd()
    {
        ADSdk.In().callFuncStr("ShowToast", "playGift");
        ADSdk.In().callFunc("playGiftAd", null);
        Player.Instance.m_uiLayer.playeSound("1015");
    }

    public void playGame()
    {
        Player.Instance.m_uiLayer.playeSound("1015");
        gameObject.SetActive(false);
        Player.Instance.startGame();
    }

    public void WatchCallBack()
    {
        showAd.SetActive(false);
        boxSp.SetActive(false);
        playBtn.SetActive(true);
        priseBg.SetActive(true);

        // Random.Range with int bounds excludes the maximum, so r is 0..99. Values 0-32 give
        // double gold, 33-65 give double score and 66-99 give extra time, roughly one third each.
        int r = UnityEngine.Random.Range(0, 100);
        priseBg.SetActive(true);
        if (r < 33)
        {         // gold gift
            coinSp.SetActive(true);
            priseNum.text = "x2";
            Player.Instance.goldDouble = 2;
        }
        else if (r < 66)
        {      //score gift

            scoreSp.SetActive(true);
            priseNum.text = "x2";
            Player.Instance.scoreDouble = 2;
        }
        else
        {                         // time gift

            timeSp.SetActive(true);
            priseNum.text = 20 + "";
            Player.Instance.m_uiLayer.timeLeft += 20;
            // timeTotal is set to the raised timeLeft, so a timeLeft of 40 becomes 60 and
            // timeTotal also becomes 60.
            Player.Instance.m_uiLayer.timeTotal = Player.Instance.m_uiLayer.timeLeft;
        }
    }
}
