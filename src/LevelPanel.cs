/*
 * Sets up the level map. On Awake it advances the unlocked level if all three tasks of the current
 * level are complete. On enable it places the pointer above the button for the highest unlocked
 * level. Because Awake runs before OnEnable, the pointer already reflects any level unlocked here.
 */
using UnityEngine;



public class LevelPanel : MonoBehaviour
{
    public LevelBtns[] allBtns;
    public GameObject pointer;
    

    public void showTutorial()
    {
        if(Global.In().unlockLevel==1)
        {
            allBtns[0].showTutorial();
        }
        else
        {
            allBtns[1].showTutorial();
        }
    }


    void Awake()
    {
        // Nothing is checked once unlockLevel reaches 9.
        if(Global.In().unlockLevel<9)
        {
            bool canUnlock = true;
            for (int i = 0; i < 3; i++)
            {
                // With unlockLevel 2 this checks entries 6, 7 and 8, the tasks LevelMission shows
                // for level 2. The first incomplete task ends the loop.
                if (!Global.In().LevelTask[3 * Global.In().unlockLevel + i].hasComplete())
                {
                    canUnlock = false;
                    break;
                }
            }
            if (canUnlock)
            {
                Global.In().unlockLevel++;
                //保存当前解锁的关卡
                PlayerPrefs.SetInt("unlockLevel", Global.In().unlockLevel);
            }
        }
    }

    // Use this for initialization
    void OnEnable()
    {
        // allBtns starts with level 1 at index 0, so unlockLevel 3 uses allBtns[2]. The pointer
        // sits 90 units above that button.
        pointer.transform.localPosition =  allBtns[Global.In().unlockLevel - 1].gameObject.transform.localPosition+new Vector3(0f,90f,0f);
    }

    void Start()
    {
        ADSdk.In().callFuncStr("ShowToast", "LevelLayer");

    }

    // Update is called once per frame
    void Update()
    {

    }
}
