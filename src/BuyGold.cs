/*
 * Shop panel that trades diamonds for coins at five fixed rates. While enabled it hides the banner
 * ad, and it shows the banner again when disabled; if the player has too few diamonds, it opens
 * the diamond purchase flow instead.
 */
using UnityEngine;

public class BuyGold : MonoBehaviour
{
    public PreSetting _set;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnEnable()
    {

        ADSdk.In().callFunc("hideBanner", null);
    }

    void OnDisable()
    {

        ADSdk.In().callFunc("showBanner", null);
    }

    public void close()
    {
        PreSetting.Instance.playeSound("1015");
        gameObject.SetActive(false);
    }

    public void buyStuff(int _id)
    {
        PreSetting.Instance.playeSound("1014");
        int[] diamond = { 20, 70, 130, 280, 600 };
        int[] coins = { 20000, 77000, 149500, 336000, 750000 };

        // _id counts from 1 and must be 1 to 5. For example, _id 2 needs at least 70 diamonds,
        // then passes 70 to costDiamond and -77000 to costCoin.
        if (Global.In().diamondNum >= diamond[_id - 1])
        {
            _set.costDiamond(diamond[_id - 1]);
            _set.costCoin(-coins[_id - 1]);
        }
        else//goto buy diomonds
        {
            PreSetting.Instance.playeSound("1015");
            PreSetting.Instance.buyDiamonds();
        }
    }
}
