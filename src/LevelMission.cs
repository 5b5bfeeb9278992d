/*
 * Fills the mission panel for one level and starts that level. For levels other than 9, init
 * builds three task boxes from Global's LevelTask list and marks each star by whether its task is
 * complete. Level 9 shows a final title and grayBtn instead of tasks. start stores the recorded
 * level as the mission to play and switches to the loading scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelMission : MonoBehaviour
{
    public GameObject unlockTitle;
    public GameObject startTitle;
    public GameObject lastTitle;

    public Image[] star;
    public Material _material;

    public Button grayBtn;
    public GameObject tutorial;
    public GameObject holder;

    private int missionId;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void showTutorial()
    {
        tutorial.SetActive(true);
    }

    public void init(int _level)
    {
        missionId = _level;
        startTitle.SetActive(false);
        if (_level == 9)
        {
            unlockTitle.SetActive(false);
            lastTitle.SetActive(true);
            grayBtn.gameObject.SetActive(true);
        }
        else
        {
            unlockTitle.SetActive(true);
            lastTitle.SetActive(false);
            // These are the vertical local positions of the three task boxes inside holder, from
            // top to bottom.
            float[] pos = new float[] { 102, 7, -99 };
            for (int i = 0; i < 3; i++)
            {
                // Level n owns tasks 3n, 3n+1 and 3n+2, so level 2 reads entries 6, 7 and 8.
                // LevelPanel uses the same layout to decide unlocking.
                Task t = Global.In().LevelTask[i + _level * 3];
                // The task's picId selects which prefab under Prefabs/Task is loaded.
                GameObject taskPrefab = (GameObject)Resources.Load("Prefabs/Task/task" + t.picId);
                GameObject taskObj = Instantiate(taskPrefab);
                TaskBox taskbox = taskObj.GetComponent<TaskBox>();
                taskbox.init(t);
                taskObj.transform.parent = holder.transform;
                taskObj.transform.localPosition = new Vector3(0, pos[i], 0);
                taskObj.transform.localScale = new Vector3(1, 1, 1);
                // An incomplete task gets _material on its star, while a completed one clears the
                // material back to the Image default.
                if (!t.hasComplete())
                {
                    star[i].material = _material;
                }
                else
                {
                    star[i].material = null;
                }
            }
        }

    }

    public void close()
    {
        Destroy(gameObject);
    }

    public void start()
    {
        Global.In().playMission = missionId;
        // Also written to PlayerPrefs under playMission, the same key the other start paths in
        // these files write before loading LoadingScene.
        PlayerPrefs.SetInt("playMission", Global.In().playMission);
        Global.In().loadName = "GameScene";
        Application.LoadLevel("LoadingScene");
    }
}
