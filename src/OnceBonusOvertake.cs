/*
 * Scores close passes of NPC cars. Every physics step, two side rays from the player's front force
 * points look for a car within passHitRange. A hit on a car whose NpcDefault uid is not yet queued
 * records that uid and sets QueuedPoints from speed and closeness, with a random critical roll
 * that can double the amount. A coroutine started by the first check drops old uids every 12
 * seconds, so the same car can score again later. While QueuedPoints is nonzero, no new pass is
 * scored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(GamePlayHandler))]
public class OnceBonusOvertake : MonoBehaviour
{

	[HideInInspector]
	public List<int> overtakenCarsQueue = new List<int> ();
	[HideInInspector]
	public int QueuedPoints;

	/// <summary>
	/// Set once the cleanup coroutine has started, so bonusForPassing starts it only once.
	/// </summary>
	bool unqueueOvertakeIDs;
	bool DE;
	bool freeMode;
	/// <summary>
	/// Player's LuckyOvertake skill level, read once in Start and used by criticalOvertake.
	/// </summary>
	int skillPower;
    Transform pRayFL, pRayFR;
	GamePlayHandler gp;

	Range
        passHitRange = new Range() { Min = 0.1f, Max = 1.4f };

	void Start ()
	{

		gp = FindObjectOfType<GamePlayHandler> ();
		freeMode = gp.GameType == GamePlayHandler.GameTypes.EndlessFree;
		skillPower = gPlayer.Current.SkillLevel (SkillNames.LuckyOvertake);
        // Entries 2 and 3 of pGet.forcePoints are the origins of the left and right pass rays.
        pRayFL = gp.pGet.forcePoints[2];
        pRayFR = gp.pGet.forcePoints[3];
        DE = gSys.Info.SysLang == "German";

    }

	void FixedUpdate ()
	{
        // Any exception from the two checks, such as a missing reference, is caught and logged as
        // a warning.
        try
        {
            // The left ray points along the negative local right axis, the right ray along the
            // positive one.
            bonusForPassing(pRayFL.position, -pRayFL.right);
            bonusForPassing(pRayFR.position, pRayFR.right);
        }
        catch
        {
            Debug.LogWarning("[OnceBonusOvertake]: Reference exception was catched.");
        }
    }

    void bonusForPassing(Vector3 origine, Vector3 dir)
    {
        RaycastHit hit;
        // Needs QueuedPoints at 0, speed above 50 kmh, pGet.immun false and a ray hit within 5
        // units.
        if (QueuedPoints == 0 && gp.pKmh > 50f && !gp.pGet.immun && Physics.Raycast(origine, dir, out hit, 5f))
        {

            // The hit distance must lie in passHitRange (0.1 to 1.4), the collider's parent must
            // carry NpcDefault, and that uid must not be queued yet.
            if (passHitRange.InsideIncl(hit.distance) && hit.collider &&
                hit.collider.transform.parent && hit.collider.transform.parent.GetComponent<NpcDefault>() &&
                    !overtakenCarsQueue.Contains(hit.collider.transform.parent.GetComponent<NpcDefault>().uid))
            {

                overtakenCarsQueue.Add(hit.collider.transform.parent.GetComponent<NpcDefault>().uid);

                // Closeness factor from 0 at distance 1.4 up to 1.3 at 0.1; each tier computes
                // kmhF = r * (1 + passUpdateValue).
                float passUpdateValue = 1.4f - hit.distance;
                // Speed tiers scale r by 0.2 below 70 kmh, 0.25 below 120, 0.5 below 180, 0.75
                // below 200 and 1.5 above. For example, 100 kmh at distance 0.4 gives r = 25,
                // passUpdateValue = 1 and kmhF = 50. That is 50 points (25 in EndlessFree), or 100
                // (50) on a critical.
                if (gp.pKmh < 70f)
                {
                    float r = gp.pKmh * 0.2f;
                    float kmhF = r + (r * passUpdateValue);
                    float critVal = criticalOvertake(kmhF);
                    // EndlessFree halves the total; the displayed number uses the same expression,
                    // and the last argument flags a critical.
                    QueuedPoints = Mathf.RoundToInt(freeMode ? (kmhF + critVal) * 0.5f : kmhF + critVal);
                    gp.throwOutMessage(("+") + Mathf.Round(freeMode ? (kmhF + critVal) * 0.5f : (kmhF + critVal)) +
                    (DE ? " Überholbonus" : " Overtake"), true, critVal > 0f);
                }
                else if (gp.pKmh < 120f)
                {
                    float r = gp.pKmh * 0.25f;
                    float kmhF = r + (r * passUpdateValue);
                    float critVal = criticalOvertake(kmhF);
                    QueuedPoints = Mathf.RoundToInt(freeMode ? (kmhF + critVal) * 0.5f : kmhF + critVal);
                    gp.throwOutMessage(("+") + Mathf.Round(freeMode ? (kmhF + critVal) * 0.5f : (kmhF + critVal)) +
                    (DE ? " Überholbonus" : " Overtake"), true, critVal > 0f);
                }
                else if (gp.pKmh < 180f)
                {
                    float r = gp.pKmh * 0.5f;
                    float kmhF = r + (r * passUpdateValue);
                    float critVal = criticalOvertake(kmhF);
                    QueuedPoints = Mathf.RoundToInt(freeMode ? (kmhF + critVal) * 0.5f : kmhF + critVal);
                    gp.throwOutMessage(("+") + Mathf.Round(freeMode ? (kmhF + critVal) * 0.5f : kmhF + critVal) +
                    (DE ? " Überholbonus" : " Overtake"), true, critVal > 0f);
                }
                else if (gp.pKmh < 200f)
                {
                    float r = gp.pKmh * 0.75f;
                    float kmhF = r + (r * passUpdateValue);
                    float critVal = criticalOvertake(kmhF);
                    QueuedPoints = Mathf.RoundToInt(freeMode ? (kmhF + critVal) * 0.5f : kmhF + critVal);
                    gp.throwOutMessage(("+") + Mathf.Round(freeMode ? (kmhF + critVal) * 0.5f : kmhF + critVal) +
                    (DE ? " Überholbonus" : " Overtake"), true, critVal > 0f);
                }
                else
                {
                    float r = gp.pKmh * 1.5f;
                    float kmhF = r + (r * passUpdateValue);
                    float critVal = criticalOvertake(kmhF);
                    QueuedPoints = Mathf.RoundToInt(freeMode ? (kmhF + critVal) * 0.5f : kmhF + critVal);
                    gp.throwOutMessage(("+") + Mathf.Round(freeMode ? (kmhF + critVal) * 0.5f : kmhF + critVal) +
                    (DE ? " Überholbonus" : " Overtake"), true, critVal > 0f);
                }

            }

        }

        // Reached on every check, scoring or not, so the coroutine starts on the first
        // FixedUpdate.
        if (!unqueueOvertakeIDs)
        {
            unqueueOvertakeIDs = true;
            StartCoroutine(unqueueNpcUID());
        }
    }

	IEnumerator unqueueNpcUID ()
	{

		// Loops while unqueueOvertakeIDs stays true; every 12 s it drops the oldest uid, or the
		// oldest ten when more than 20 are queued.
		while (unqueueOvertakeIDs) {

			yield return new WaitForSeconds (12f);

            int length = overtakenCarsQueue.Count;

			if (length > 0) {
                if (length > 20)
                    overtakenCarsQueue.RemoveRange(0, 10);
				else
				    overtakenCarsQueue.RemoveAt (0);
			}
		}
	}

	float criticalOvertake (float value)
	{

		// The chance in percent is Factor times skillPower, rolled over 0 to 100000; e.g. factor
		// 1.5 at level 4 gives 6 percent, i.e. rand below 6000.
		float stat = gSkillReg.Skills [SkillNames.LuckyOvertake].Factor;
		float percentage = stat * (skillPower);
		float realPercent = 100000f * (percentage / 100f);
		float rand = Random.Range (0f, 100000f);

		// A critical returns the base value, which doubles the bonus; otherwise nothing is added.
		if (rand < realPercent)
			return value;
		
		return 0f;

	}
}
