/*
 * Displays one daily task either as a row in the task list (init) or as an in-game banner
 * (inGameMode). The banner uses the move field as a small state machine, driven by Update and two
 * Invoke timers: it slides in, waits, slides back, then destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskBox : MonoBehaviour
{
    public Text infoTargetText;
    public Text targetText;
    public Text curText;
    public GameObject completeSp;
    public GameObject inGameBg;

    // Use this for initialization
    void Start()
    {
	
    }
    /// <summary>
    /// 0 means idle, 1 slides in to y = 290, and 2 slides back to y = 420.
    /// </summary>
    private int move=0;

    // Update is called once per frame
    void Update()
    {
        if (move==1)
        {
            // Moves 150 units per second, so the 130-unit slide takes about 0.87 s.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(80, 290, 0), 150 * Time.deltaTime);
        }
        else if (move==2)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(80,420, 0), 150 * Time.deltaTime);
        }
    }

    /// <summary>
    /// The banner starts at y = 420, slides in, starts back after 3 seconds and is destroyed 3
    /// seconds later, about 6 seconds in total.
    /// </summary>
    public void inGameMode(Task _task)
    {
        completeSp.SetActive(false);
        transform.localPosition = new Vector3(80, 420, 0);
        infoTargetText.text = _task.target.ToString();
        move = 1;
        targetText.gameObject.SetActive(false);
        curText.gameObject.SetActive(false);
        Invoke("moveBack", 3);
    }

    private void moveBack()
    {
        move = 2;
         Invoke("Delete", 3);
    }

    private void Delete()
    {
        Destroy(gameObject);
    }

    public void init(Task _task)
    {
        inGameBg.SetActive(false);
        targetText.text = _task.target.ToString();
        // curText shows the saved count followed by a slash, and targetText shows the target
        // beside it.
        curText.text = _task.savedNum + "/";
        infoTargetText.text = _task.target.ToString();
        completeSp.SetActive(_task.hasComplete());
    }
}
