/*
 * Draws a red frame-time and FPS readout in the top-left corner, sized to 2% of screen height.
 */
using UnityEngine;

public class FrameCount : MonoBehaviour
{
    float delta_time;

    void Update()
    {
        // Each frame moves the average 10% toward the latest delta: 0.020 averaged with a 0.030
        // frame gives 0.021.
        delta_time += ((Time.deltaTime - delta_time) * 0.1f);
    }
    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, (h * 2) / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = (h * 2) / 100;
        style.normal.textColor = Color.red;

        float msec = delta_time * 1000.0f;
        float fps = 1.0f / delta_time;

        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
