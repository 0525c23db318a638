/*
 * Each frame, measures the flat XZ distance to the player transform held by GamePlayHandler and
 * turns it into the weight fac. It adds itself to or removes itself from the handler's RevAreas
 * list when it crosses AffectRange.Max.
 */
using UnityEngine;

public class ReverbArea : MonoBehaviour {

    public Range AffectRange = new Range { Min = 15, Max = 30 };
    private float dist = 1000;

    [HideInInspector]
    public float fac = 0;
    /// <summary>
    /// Tracks membership so each crossing adds or removes the area once, with no duplicate entries
    /// in the list.
    /// </summary>
    private bool state = false;

    private GamePlayHandler gp;
	
	void Start () 
    {
        gp = FindObjectOfType<GamePlayHandler>();
	}
	
	
	void Update () 
    {
        dist = Vector2.Distance( new Vector2(transform.position.x,transform.position.z),
                                 new Vector2(gp.pTrans.position.x,gp.pTrans.position.z) );
        fac = 1 - AffectRange.EvaluateInv(dist);

        if (state == false && dist <= AffectRange.Max)
        {
            state = true;
            gp.RevAreas.Add(this);
        }
        if (state == true && dist > AffectRange.Max )
        {
            state = false;
            gp.RevAreas.Remove(this);
            gp.cleanUpAreas();
        }
            

	}
}
