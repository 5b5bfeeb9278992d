/*
 * Drives one level button on the level map by comparing its _levelId with Global's unlockLevel.
 * The current level and earlier levels become clickable, while later ones show a disabled lock. A
 * click instantiates a MissionInfo panel beside the button and initialises it with this level. The
 * newest panel is kept in _mission so showTutorial can open its tutorial right after creating it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelBtns : MonoBehaviour
{

    public GameObject nextBtn;
    public GameObject unlockBtn;
    public GameObject lockBtn;
    public int _levelId;                // the level id

    private LevelMission _mission;              // the level mission

    // Use this for initialization
    void Start()
    {
        if (_levelId == Global.In().unlockLevel)
        {           // unlock next level
            // On the current level, levels 1, 5 and 9 show unlockBtn and the rest show nextBtn.
            // Both open the same mission panel.
            if (_levelId == 1 || _levelId == 5 || _levelId == 9)
            {
                unlockBtn.SetActive(true);
                EventTriggerListener.Get(unlockBtn).onClick = levelClicked;
            }
            else
            {
                nextBtn.SetActive(true);
                EventTriggerListener.Get(nextBtn).onClick = levelClicked;
            }
        }
        else if (_levelId < Global.In().unlockLevel)
        {                       // history level
            unlockBtn.SetActive(true);
            EventTriggerListener.Get(unlockBtn).onClick = levelClicked;

        }
        else
        {                                            // locked level
            lockBtn.SetActive(true);
            // Only the Button component is disabled and no click handler is attached, so a locked
            // level opens nothing.
            lockBtn.GetComponent<Button>().enabled = false;
        }
    }

    public void showTutorial()
    {
        levelClicked(null);
        _mission.showTutorial();
    }

    public void levelClicked(GameObject go)
    {
        PreSetting.Instance.playeSound("1011");
        GameObject levelMission = (GameObject)Resources.Load("Prefabs/MissionInfo");
        GameObject missionPanel = Instantiate(levelMission);
        // The panel is parented to the button's own parent so it sits beside the buttons. Each
        // click creates a new panel, which LevelMission.close destroys.
        missionPanel.transform.parent = transform.parent;
        missionPanel.transform.localPosition = new Vector3(-13, -15, 0);
        missionPanel.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
        _mission = missionPanel.GetComponent<LevelMission>();
        _mission.init(_levelId);
    }

    public void showLevelMission()
    {

    }
}
