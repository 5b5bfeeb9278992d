/*
 * Shop panel that hides the banner ad while it is open, starts a purchase through ADSdk by product
 * id, and on buySuccess credits diamonds and adds the price to a running spend total in
 * PlayerPrefs. buyStuff must run before buySuccess, because buySuccess reads its price tables
 * through the stored _buyId.
 */
using UnityEngine;

public class ShopLayer : MonoBehaviour {
	public PreSetting _set;
	private int _buyId;
	// Use this for initialization
	void Start () {
		_buyId=0;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnEnable(){
		ADSdk.In().callFunc("hideBanner",null);
	}
	void OnDisable(){
		Debug.Log ("PreSetting.Instance.m_buyGoldPanle.activeSelf "+PreSetting.Instance.m_buyGoldPanle.activeSelf);
		if(!PreSetting.Instance.m_buyGoldPanle.activeSelf)//只有在商城图二都关闭的情况下广告才会显示
		ADSdk.In().callFunc("showBanner",null);
	}
	public void close(){
		if (_set != null) {
						_set.playeSound ("1015");
				} else {
						Player.Instance.m_uiLayer.playeSound ("1015");
				}
		gameObject.SetActive(false);
	}
	public void buyStuff(int _id){
		if (_set != null) {
						_set.playeSound ("1014");
				} else {
						Player.Instance.m_uiLayer.playeSound ("1014");
				}
		// Ids are 1-based but the SDK gets a zero-based index, so id 3 sends 2.
		ADSdk.In().callFunc("buyStuff",new object[]{(_id-1)});
		_buyId =_id;
	}
	public void buySuccess(){
				int[] _moneyNum={20,70,130,280,600};
				float[] _realNum={0.99f,2.99f,4.99f,9.99f,19.99f};
				float a=PlayerPrefs.GetFloat ("totalMoney", 0f);
				// For example, _buyId 2 adds 2.99 to the total and later credits 70 diamonds.
				a +=_realNum[_buyId-1];
				PlayerPrefs.SetFloat ("totalMoney", a);
				// The total is cumulative, so one 2.99 purchase stays below the threshold, but a
				// second purchase passes it and turns ads off permanently.
				if(a>3.0f){
					PlayerPrefs.SetInt("noAdVersion",1);
					Global.In().noAdVersion=true;
					ADSdk.In().callFunc("hideBanner",null);//第一次没有回支付界面的回调所以广告隐藏不了
				}
				Debug.Log ("buy sucesse "+_buyId);
				if(_set!=null){
					// A negative cost adds diamonds through _set; without _set, the count is
					// updated and saved directly.
					_set.costDiamond(-_moneyNum[_buyId-1]);
				}else{
					Global.In().diamondNum+=_moneyNum[_buyId-1];
					PlayerPrefs.SetInt("diamondNum",Global.In().diamondNum);
				}
	}
}
