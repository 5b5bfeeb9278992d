/*
 * Builds the daily-task page. Start instantiates one TaskBox per daily task from Global and starts
 * a once-per-second countdown to local midnight. It also shows a finished mark when every task is
 * complete, and picks which prize image and amount to show from Global.prise.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TaskLayer : MonoBehaviour
{
    public Text timeLable;

    public GameObject finishedSp;
    public GameObject coinSp;
    public GameObject diamondSp;
    public Text priseNum;
    // Use this for initialization
    void Start()
    {
        ADSdk.In().callFuncStr("ShowToast", "TaskLayer");

        // The first tick runs immediately, so the label is filled from the start.
        InvokeRepeating("tick", 0, 1);
        if (Global.In().startApp)
        {
            Global.In().readTasks();
        }
        initTask();
    }

    // Update is called once per frame
    void Update()
    {
	
    }
    
    private void initTask()
    {
        bool _allHaveGot=true;
        // Fixed y positions for the three rows; the loop reads the first three entries of
        // DailyTask.
        float[] _posY = new float[]{76.2f, -26f, -121f};
        for (int i = 0; i < 3; i++)
        {
            Task _task = Global.In().DailyTask[i];
            if (!_task.hasComplete())
            {
                _allHaveGot = false;
            }
            // The prefab is chosen per task by picId under Prefabs/Task.
            GameObject task = (GameObject)Resources.Load("Prefabs/Task/task" + _task.picId);
            GameObject _box = Instantiate(task);
            TaskBox _taskBox = _box.GetComponent<TaskBox>();
            _taskBox.init(_task);
            _box.transform.SetParent(transform);
            _box.transform.localPosition = new Vector3(122, _posY[i], 0);
            _box.transform.localScale = new Vector3(1, 1, 1);
            
        }
        finishedSp.SetActive(_allHaveGot);
        //tasks prise
        if (Global.In().prise >= 50)
        {
            coinSp.gameObject.SetActive(false);
            priseNum.text = "x5";
        }
        else
        {
            diamondSp.gameObject.SetActive(false);
            priseNum.text = "x5000";
        }
    }

    /// <summary>
    /// Time left until midnight is found by subtracting each clock field; for example, 22:15:30
    /// shows 01:44:30.
    /// </summary>
    private void tick()
    {
        int hour = DateTime.Now.Hour;
        int min = DateTime.Now.Minute;
        int sec = DateTime.Now.Second;
        sec = 60 - sec;
        min = 59 - min;
        hour = 23 - hour;
        timeLable.text = string.Format("{0:D2}", hour) + ":" + string.Format("{0:D2}", min) + ":" + string.Format("{0:D2}", sec);
    }
}
