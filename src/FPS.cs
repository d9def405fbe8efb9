/*
 * Shows a frame-rate label. Once more than updateInterval real seconds pass, Update sets fps to
 * the counted frames over the elapsed time. For example, 30 frames in 0.5 s gives 60.00.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    private double lastInterval;

    private int frames = 0;

    private float fps;

    public float updateInterval = 0.5f;

    private void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    private void OnGUI()
    {
        GUILayout.Label("" + fps.ToString("f2"));
    }

    private void Update()
    {
        ++frames;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + updateInterval)
        {
            fps = (float) (frames / (timeNow - lastInterval));
            frames = 0;
            lastInterval = timeNow;
        }
    }
}
