using UnityEngine;

/// <summary>
/// Holds no behaviour; both Unity callbacks are left empty.
/// </summary>
public class MissionSet : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
