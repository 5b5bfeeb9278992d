/*
 * Shows the upgrade page for three upgradable properties, with one tab per property. The selected
 * tab index picks the level in Global.propLevel, the price table, the PlayerPrefs key and the
 * texts and progress bar that initProperty fills in. upgrade charges gold through PreSetting,
 * raises the level and refreshes the page, or opens the gold purchase panel when the player cannot
 * pay.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropSetting : MonoBehaviour {
	public Image[] btn;
	public GameObject[] props;
	public Text oriNum;
	public Text upNum;
	public Text goldNum;
	public GameObject upBtn;
	public GameObject maxBtn;
	public ProgressBar progress;
	public PreSetting m_presetting;
	public PlayerSetting playerSet;
	public GameObject[] players;
	public GameObject s_sp;
	public GameObject infoS;
	/// <summary>
	/// Tab index, compared against Global.PropertyEnum values; it starts at 0.
	/// </summary>
	private int selectedBtn;


    public Image inforPanle;
    public Image[] propertyTxt;
    public Text propertyNum;
    public GameObject[] coin;
	// Use this for initialization
	void Start () {
		for (int i = 0; i < btn.Length; i++) {
			EventTriggerListener.Get(btn[i].gameObject).onClick=btnsCallBack;
		}
		initProperty ();

	}
	
	// Update is called once per frame
	void Update () {

	}
	
	/// <summary>
	/// The coin slot's prices come from coinUpGold, the others from propGold, both indexed by the current
	/// level.
	/// </summary>
	public void upgrade(){
        // The price is read at the current level before the increment, so the index is the level
        // being paid from. upgrade does not compare against the cap itself; at the cap,
        // initProperty hides upBtn.
        int _lv = Global.In().propLevel[selectedBtn];
		int _gold = Global.In().propGold[_lv];
		if(selectedBtn==(int)Global.PropertyEnum.pCoin){
			_gold=Global.In().coinUpGold[_lv];
		}

		if (Global.In ().goldNum >= _gold) {
            PreSetting.Instance.playeSound("1012");

            m_presetting.costCoin(_gold);
			// Each slot has its own save key: propLevel, timeLevel, otherwise coinLevel.
			Global.In ().propLevel [selectedBtn] += 1;
			if (selectedBtn == (int)Global.PropertyEnum.pProp) {
				PlayerPrefs.SetInt("propLevel", Global.In().propLevel [selectedBtn]);
			} else if (selectedBtn == (int)Global.PropertyEnum.pTime) {
			
				PlayerPrefs.SetInt("timeLevel", Global.In().propLevel [selectedBtn]);
			} else {
				PlayerPrefs.SetInt("coinLevel", Global.In().propLevel [selectedBtn]);
			}
			initProperty ();
			// The effect is loaded from Resources, placed under the displayed player's parent at
			// that player's position, and destroyed after 1.5 seconds.
			GameObject effect = (GameObject)Resources.Load ("Effects/Common/bike/jineng_shengji");
			GameObject _effectNode = GameObject.Instantiate (effect);
			_effectNode.transform.parent = players [playerSet.curShowPlayerId].transform.parent;

			_effectNode.transform.position = players [playerSet.curShowPlayerId].transform.position;

			GameObject.Destroy (_effectNode, 1.5f);
		}
		else {
			PreSetting.Instance.buyCoin();
		}
	}
	/// <summary>
	/// Toggles the info panel. Each call restarts the 3-second timer, so the panel closes 3 seconds
	/// after the last press.
	/// </summary>
	public void showInfo(){
        PreSetting.Instance.playeSound("1015");
        inforPanle.gameObject.SetActive(!inforPanle.gameObject.activeSelf);
        CancelInvoke("closeInfor");
        Invoke("closeInfor", 3);
	}

    private void closeInfor()
    {
        inforPanle.gameObject.SetActive(false);
    }
	/// <summary>
	/// The selected tab's button is hidden and its content shown; every other tab shows its button
	/// and hides its content. The sound plays on every click, but the page is refreshed only when
	/// the tab changes.
	/// </summary>
	private void btnsCallBack(GameObject go){
        int _last = selectedBtn;
        PreSetting.Instance.playeSound("1011");
		for (int i = 0; i < btn.Length; i++) {
			if(btn[i].gameObject==go){
				selectedBtn=i;
				props[i].SetActive(true);
				btn[i].gameObject.SetActive(false);
			}
			else{
				props[i].SetActive(false);
				btn[i].gameObject.SetActive(true);
			}
		}
        if (selectedBtn != _last)
        {
            closeInfor();
            initProperty();
        }
	}
	private void initProperty(){
		int _lv = Global.In ().propLevel [selectedBtn];
		// Non-coin slots cap at 10. The progress is level times 100 divided by the cap, so level 3
		// of 10 gives 30.
		int _maxLv = 10;
		int _gold = 0;
        // The coin slot caps at level 4 and shows one of five coin images, one per level 0 to 4.
        if (selectedBtn == (int)Global.PropertyEnum.pCoin)
        {
            _maxLv = 4;
            for (int i = 0; i < 5; i++)
            {
                coin[i].SetActive(i == _lv);
            }
		}
		if (_lv < _maxLv) {
			if(selectedBtn==(int)Global.PropertyEnum.pCoin){
				_gold=Global.In().coinUpGold[_lv];
			}else{
			_gold = Global.In ().propGold [_lv];
			}
			goldNum.text=_gold.ToString();
			upBtn.SetActive(true);
			maxBtn.SetActive(false);
			progress.setTargetValue (_lv*100.0f / _maxLv);
		} else {
			// At the cap, maxBtn replaces the upgrade button and the bar is filled.
			upBtn.SetActive(false);
			maxBtn.SetActive(true);
			progress.setTargetValue (100);
		}
		if (selectedBtn == (int)Global.PropertyEnum.pProp) {
			s_sp.SetActive(true);
			// The prop slot adds 0.2 per level, e.g. level 5 shows +1.
			progress.setNum (_lv * 0.2f);
			
			propertyNum.text = "+" + (_lv * 0.2f).ToString ();
			infoS.SetActive(true);
		} else if (selectedBtn == (int)Global.PropertyEnum.pTime) {
			s_sp.SetActive(true);
			// The time slot adds one per level, so level 4 shows +4.
			progress.setNum (_lv);
			
			propertyNum.text = "+" + (_lv).ToString ();
			infoS.SetActive(true);
		} else if (selectedBtn == (int)Global.PropertyEnum.pCoin) {
			s_sp.SetActive(false);
			progress.setTargetValue(_lv*100.0f / _maxLv);
			
			// The coin slot shows its percentage, e.g. level 2 of 4 shows +50%.
			propertyNum.text = "+" + (_lv*100.0f / _maxLv).ToString ()+"%";
			infoS.SetActive(false);
		}
		upNum.text = _lv.ToString ();
        // Only the description image for the selected slot stays visible.
        for (int i = 0; i < 3; i++)
        {
            propertyTxt[i].gameObject.SetActive(i == selectedBtn);
        }
	}
}
