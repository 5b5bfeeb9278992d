/*
 * Lets the player type target gold and diamond totals, then adjusts the balances by the difference
 * through PreSetting's cost methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModifyGold : MonoBehaviour
{
    public InputField _gold;
    public InputField _diamond;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void modifyGold()
    {
        // With goldNum 100 and a typed 250, difference is 150 and costCoin receives -150.
        // int.Parse throws FormatException on empty or non-numeric text.
        int difference = int.Parse(_gold.text) - Global.In().goldNum;
        PreSetting.Instance.costCoin(-difference);
    }

    public void modifyDiamond()
    {
        int difference = int.Parse(_diamond.text) - Global.In().diamondNum;
        PreSetting.Instance.costDiamond(-difference);
    }
}
