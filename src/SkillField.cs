using UnityEngine;

/// <summary>
/// One row of the skill menu: the skill's name, its level against the maximum, the value that
/// level gives and the price of the next level. Field takes the tap that buys a level.
/// </summary>
public class SkillField : MonoBehaviour
{
	#region Public

	public GUITexture Field;
	public GUIText NameText, LevelText, ValueText, PriceText;

	[HideInInspector] public SkillNames SkillName;
	[HideInInspector] public bool Passive;
	[HideInInspector] public bool SkillIsPercentage;
	[HideInInspector] public int currentLevel;
	[HideInInspector] public int maxLevel;

	#endregion

	#region Methods

	/// <summary>
	/// Takes the skill's data from the registry. A passive skill shows the level the game state
	/// gives, not the stored one.
	/// </summary>
	public void SetupField(SkillNames skill, int level)
	{
		SkillStruct s = gSkillReg.Skills[skill];
		SkillName = skill;
		Passive = s.Passive;
		maxLevel = s.LevelMax;
		NameText.text = (gSys.Info.SysLang == "German") ? s.shownNameDE : s.shownNameEN;
		UpdateField(Passive ? gSkillReg.GetPassiveSkillLevel(skill) : level);
	}

	/// <summary>
	/// Shows the level, its value (Factor × level) and the next level's price; a passive skill
	/// has no price.
	/// </summary>
	public void UpdateField(int level)
	{
		SkillStruct s = gSkillReg.Skills[SkillName];
		bool de = gSys.Info.SysLang == "German";
		currentLevel = level;

		LevelText.text = (de ? "STUFE " : "LEVEL ") + level + "/" + maxLevel;
		ValueText.text = (s.Factor * level).ToString("0.#") + (SkillIsPercentage ? "%" : string.Empty);
		if (Passive)
			PriceText.text = string.Empty;
		else if (level < maxLevel)
			PriceText.text = s.Costs[level].ToString("N0").Replace(",", ".") + " Credits";
		else
			PriceText.text = de ? "MAXIMUM ERREICHT" : "MAXIMUM REACHED";
	}

	#endregion
}
