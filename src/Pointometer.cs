/*
 * Lays out the score display. It anchors itself a fixed pixel distance from the top-left corner,
 * places the score, multiplier and three level labels at fractions of the base texture's size, and
 * shows each level as a bar whose width scales with a 0..1 value. In free endless mode the
 * overtake and opposite rows are destroyed and the alternate base texture is used instead.
 */
using UnityEngine;

public class Pointometer : MonoBehaviour
{
    public GUITexture PointBase;
    public GUITexture PointBaseF;
    public GUITexture BarSpeed;
    public GUITexture BarOvertake;
    public GUITexture BarOpposite;
    public GUIText Points;
    public GUIText Multiplier;
    public GUIText LevelSpeed;
    public GUIText LevelOvertake;
    public GUIText LevelOpposite;
    /// <summary>
    /// Base rectangle captured in Start; bars take their x, y and height from it and scale only its
    /// width.
    /// </summary>
    private Rect originalRect;

    public Vector2 EdgeDistPx = new Vector2(10, 10);

    void Start()
    {
        // Converts the pixel margin to viewport space: on a 1920x1080 screen with margin (10, 10)
        // the anchor is at about (0.0052, 0.9907), near the top-left corner.
        this.transform.position = new Vector3(this.EdgeDistPx.x / Screen.width, (Screen.height - this.EdgeDistPx.y) / Screen.height, 1);

        // Child labels use local offsets in viewport units taken from the base's pixel size. For
        // example, a base 200 pixels wide on a 1000-pixel-wide screen puts the score at x 0.148;
        // negative y steps down the rows at 12.5%, 37.5%, 62.5% and 87.5% of the base height.
        this.Points.transform.localPosition = new Vector3(this.PointBase.pixelInset.width * 0.74f / Screen.width, this.PointBase.pixelInset.height * -0.125f / Screen.height, 2);
        this.Points.text = "0";

        this.Multiplier.transform.localPosition = new Vector3(this.PointBase.pixelInset.width * 0.98f / Screen.width, this.PointBase.pixelInset.height * -0.125f / Screen.height, 2);
        this.Multiplier.text = "0";

        this.LevelSpeed.transform.localPosition = new Vector3(this.PointBase.pixelInset.width * 0.72f / Screen.width, this.PointBase.pixelInset.height * -0.375f / Screen.height, 2);
        this.setSpeedLevel("Lv. 0", 0f);

        this.LevelOvertake.transform.localPosition = new Vector3(this.PointBase.pixelInset.width * 0.72f / Screen.width, this.PointBase.pixelInset.height * -0.625f / Screen.height, 2);
        this.setOvertakeLevel("Lv. 0", 0f);

        this.LevelOpposite.transform.localPosition = new Vector3(this.PointBase.pixelInset.width * 0.72f / Screen.width, this.PointBase.pixelInset.height * -0.875f / Screen.height, 2);
        this.setOppositeLevel("Lv. 0", 0f);

        this.originalRect = this.PointBase.pixelInset;

        if (GameObject.FindObjectOfType<GamePlayHandler>())
        {
            this.setupMode(GameObject.FindObjectOfType<GamePlayHandler>().GameType == GamePlayHandler.GameTypes.EndlessFree);
        }
    }

    public void setScore(int points)
    {
        // N0 groups thousands with the current culture's separator, and commas are then turned
        // into dots, so 1234567 reads 1.234.567 where the culture groups with commas.
        this.Points.text = points.ToString("N0").Replace(",", ".");
    }

    public void setMultiplier(float factor)
    {
        this.Multiplier.text = factor.ToString("N1");
    }

    public void setSpeedLevel(string level, float percentage)
    {
        this.LevelSpeed.text = level;
        this.setBarPercentage(this.BarSpeed, percentage, 0.01f);
    }

    public void setOvertakeLevel(string level, float percentage)
    {
        this.LevelOvertake.text = level;
        this.setBarPercentage(this.BarOvertake, percentage, 0.01f);
    }

    public void setOppositeLevel(string level, float percentage)
    {
        this.LevelOpposite.text = level;
        this.setBarPercentage(this.BarOpposite, percentage, 0.01f);
    }

    /// <summary>
    /// Values below minTreshold show as an empty bar. Otherwise the width is originalRect.width
    /// times the value, clamped by Lerp to 0..1, so 0.5 on a 200-pixel base gives a 100-pixel bar.
    /// </summary>
    private void setBarPercentage(GUITexture element, float valueZeroToOne, float minTreshold)
    {
        if (valueZeroToOne < minTreshold)
        {
            valueZeroToOne = 0f;
        }

        float stretch = Mathf.Lerp(0f, this.originalRect.width, valueZeroToOne);

        element.pixelInset = new Rect(this.originalRect.x, this.originalRect.y, stretch, this.originalRect.height);
    }

    /// <summary>
    /// Keeps one of the two base textures; in free mode it also removes the overtake and opposite
    /// rows and makes PointBaseF the base.
    /// </summary>
    private void setupMode(bool freeMode)
    {
        if (freeMode)
        {
            Destroy(this.PointBase.gameObject);
            Destroy(this.BarOpposite.gameObject);
            Destroy(this.BarOvertake.gameObject);
            Destroy(this.LevelOpposite.gameObject);
            Destroy(this.LevelOvertake.gameObject);
            this.PointBase = this.PointBaseF;
        }
        else
        {
            Destroy(this.PointBaseF.gameObject);
        }
    }
}
