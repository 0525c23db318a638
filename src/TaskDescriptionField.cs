/*
 * Drives a task panel. Start keeps either the small or the extended frame and places the
 * description and value texts according to its size. Update eases the frame colour along a
 * zero-half-full gradient toward the percentage given to SetPercentage. SetAsSuccess and SetAsFail
 * freeze the panel in a final colour. Once Frozen is set, Update stops recolouring, and only the
 * first of the two final calls takes effect.
 */
using UnityEngine;
using System.Collections;

public class TaskDescriptionField : MonoBehaviour
{
    public enum FieldTypes
    {
        Small,
        Extended
    }

    public FieldTypes Type;

    public GUITexture SmallFrame;
    public GUITexture ExtFrame;
    [HideInInspector]
    public GUITexture Frame;
    public GUIText Description;
    public GUIText Value;

    public Color ColorZero = Color.clear;
    public Color ColorHalf = Color.yellow;
    public Color ColorFull = Color.red;
    private Color ColorSuccessA = new Color(0.3334f, 0.5f, 0f, 0.5f);
    private Color ColorSuccessB = new Color(0.5882f, 0.8823f, 0f, 0.5f);
    public Color ColorFailA = new Color(0.5f, 0.1058f, 0.0705f, 0.5f);
    public Color ColorFailB = new Color(0.5882f, 0.196f, 0.098f, 0.5f);

    [HideInInspector]
    public bool useColorize;
    [HideInInspector]
    public bool Frozen;
    /// <summary>
    /// percent is the requested fill, target the eased value, and current the value last shown.
    /// </summary>
    private float percent;
    private float target;
    private float current;

	void Start()
    {
        switch (this.Type)
        {
            case FieldTypes.Small:
                this.Frame = this.SmallFrame;
                Destroy(this.ExtFrame.gameObject);
                this.SmallFrame = this.ExtFrame = null;
                // Text offsets are fractions of the frame's pixel size in viewport units: the
                // description sits at half width and 22.5% down, the value near the bottom-right
                // corner at 98%.
                this.Description.transform.localPosition = new Vector3(this.Frame.pixelInset.width / Screen.width * 0.5f, -(this.Frame.pixelInset.height / Screen.height * 0.225f), 2);
                this.Value.transform.localPosition = new Vector3(this.Frame.pixelInset.width / Screen.width * 0.98f, -(this.Frame.pixelInset.height / Screen.height * 0.98f), 2);
                break;
            case FieldTypes.Extended:
                this.Frame = this.ExtFrame;
                Destroy(this.SmallFrame.gameObject);
                this.SmallFrame = this.ExtFrame = null;
                this.Description.transform.localPosition = new Vector3(this.Frame.pixelInset.width / Screen.width * 0.5f, -(this.Frame.pixelInset.height / Screen.height * 0.2f), 2);
                this.Value.transform.localPosition = new Vector3(this.Frame.pixelInset.width / Screen.width * 0.98f, -(this.Frame.pixelInset.height / Screen.height * 0.98f), 2);
                break;
        }
	}

	void Update()
    {
        // Runs only while colouring is enabled, the panel is not frozen and the shown value still
        // differs from the request.
        if (this.useColorize && !this.Frozen && this.percent != this.current)
        {
            // Exponential easing: each frame target moves deltaTime * 2.5 of the remaining gap
            // toward percent (about 4% of the gap at 60 fps) and is kept within 0..1.
            this.target = Mathf.Clamp01(Mathf.Lerp(this.target, this.percent, Time.deltaTime * 2.5f));
            // Values under 0.01 snap to 0, so a nearly empty fill shows ColorZero.
            if (this.target < 0.01f)
            {
                this.current = 0f;
            }
            else
            {
                this.current = this.target;
            }

            // Two-segment gradient: current 0.25 gives the colour halfway between ColorZero and
            // ColorHalf, and 0.75 the colour halfway between ColorHalf and ColorFull.
            if (this.current <= 0.5f)
            {
                this.Frame.color = Color.Lerp(this.ColorZero, this.ColorHalf, this.current * 2f);
            }
            else
            {
                this.Frame.color = Color.Lerp(this.ColorHalf, this.ColorFull, (this.current - 0.5f) * 2f);
            }
        }
    }

    public void SetMessageDescription(string msg, bool autoFormat)
    {
        this.Description.text = autoFormat ? this.checkStringLength(msg) : msg;
    }

    public void SetMessageValue(string msg)
    {
        this.Value.text = msg;
    }

    public void SetPercentage(float percentValue)
    {
        this.percent = percentValue;
    }

    public void SetAsSuccess()
    {
        if (!this.Frozen)
        {
            this.Frozen = true;
            // Success fades to ColorSuccessA over one second, while fail sets ColorFailA at once.
            this.StartCoroutine(this.changeColorSmooth(this.ColorSuccessA));
            this.Value.color = new Color(0.596f, 0.9019f, 0f, 1.0f);
        }
    }

    public void SetAsFail()
    {
        if (!this.Frozen)
        {
            this.Frozen = true;
            this.Frame.color = ColorFailA;
            this.Value.color = Color.red;
        }
    }

    /// <summary>
    /// Fades from the frame's current colour to the target as t runs from 0 to 1 in scaled
    /// Time.time, so it stalls while timeScale is 0. The last step lands on the target because Lerp
    /// clamps any t above 1.
    /// </summary>
    IEnumerator changeColorSmooth(Color color)
    {
        Color cache = this.Frame.color;
        float t = 0f;
        float tOff = Time.time;
        while (t < 1f)
        {
            t = Time.time - tOff;
            this.Frame.color = Color.Lerp(cache, color, t);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator pulseColor(Color colorA, Color ColorB)
    {
        while (Frozen)
        {
            Frame.color = Color.Lerp(colorA, ColorB, Mathf.PingPong(Time.time, 0.5f));
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Inserts a hyphen and a line break at every 27-character step of the growing string: a
    /// 30-character message gets "-\n" at index 27 and becomes 32 characters long. Messages of up
    /// to 27 characters are returned unchanged.
    /// </summary>
    private string checkStringLength(string msg)
    {
        if (msg.Length > 27)
        {
            for (int i = 0; i < msg.Length; i += 27)
            {
                if (i > 0)
                {
                    msg = msg.Insert(i, "-\n");
                }
            }
        }
        return msg;
    }
}
