/*
 * Counts frames in real-time windows of 1/UpdatesPerSecond seconds and scales the count to a
 * per-second figure in the static FPS, which can be drawn as a label.
 */
using UnityEngine;

public class ShowRealFPS : MonoBehaviour
{
    public bool DoDisplay = true;
    public int UpdatesPerSecond = 2;
    public int PosX = 10;
    public int PosY = 100;
    public static float FPS = 1.0f;
    
    private int perfFrames = 0;
    private float perfNext = 0;
    
    private void Start()
    {
        Update();
    }
    
    private void Update()
    {
        float now = Time.realtimeSinceStartup;
        perfFrames++;
        if (now > perfNext)
        {
            // The result is always a multiple of UpdatesPerSecond. For example, 31 frames in a
            // half-second window at 2 updates per second gives 62.
            FPS = perfFrames*UpdatesPerSecond;
            perfFrames = 0;
            perfNext = now + (1.0f/UpdatesPerSecond);
        }
    }
    
    private void OnGUI()
    {
        if (DoDisplay)
        {
            GUI.Label(new Rect(PosX, PosY, 50, 30), FPS + " fps");
        }
    }
}
