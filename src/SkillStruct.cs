/*
 * Holds one skill's settings; Costs starts with ten entries, matching the default LevelMax of 10.
 */
using UnityEngine;

public class SkillStruct {
	public SkillNames Name;
	public string shownNameEN = string.Empty;
	public string shownNameDE = string.Empty;
	public string FieldFileName;
	public float Factor = 1f;
	public bool Passive = false;
	public int LevelMax = 10;
	public int[] Costs = new int[10];
}
