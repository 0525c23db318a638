/*
 * Scrolls the renderer's texture along one axis by moving its offset from 0 to 1, or to -1, over
 * and over.
 */
using UnityEngine;

[RequireComponent(typeof (MeshRenderer))]
public class AnimateUvOffset : MonoBehaviour {
    
	public bool Forward = true;
	public bool Horizontal = true;	
	public float Speed = 1;
	
    private Material myMat;
    private float target;
    private float current;
    private float timeOffset;
	
    void Start (){target = Forward ? 1f : -1f;myMat = GetComponent<Renderer>().material;}
    void Update ()
    {
		// Lerp clamps its factor, so each sweep lasts 1/Speed seconds, reaches target exactly and
		// then resets.
		current = Mathf.Lerp(0,target,(Time.time - timeOffset)* Speed);
		
        if (Forward && current >= target || !Forward && current <= target)
        {
            current = 0; timeOffset = Time.time;
        }
        
		myMat.mainTextureOffset = new Vector2 (Horizontal ? current : 0, !Horizontal ? current : 0);
    }
}
