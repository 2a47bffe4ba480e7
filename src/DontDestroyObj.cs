/*
 * Keeps one persistent object named TotalManager across scene loads; any later copy destroys
 * itself on Awake.
 */
using UnityEngine;

public class DontDestroyObj : MonoBehaviour
{
    void Awake()
    {
        if (GameObject.Find("TotalManager") != null)
        {
            Destroy(this.gameObject);
        }
        else
        {
            this.name = "TotalManager";
            DontDestroyOnLoad(this.gameObject);
        }
    }
}
