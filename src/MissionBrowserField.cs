using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// One mission row. The prefab carries every variant, and SetupField removes all but the chosen
/// category field, type icon and rarity tag.
/// </summary>
public class MissionBrowserField : MonoBehaviour
{
	public GUITexture[] Icon;

	public GUITexture[] Field;

	public GUITexture RarTag;

	public GUITexture EpicTag;

	public GUIText Description;

	public GUIText BonusCar;

	public GUIText BonusReward;

	public GUIText Reward;

	[HideInInspector]
	public GUITexture ClickArea;

	/// <summary>
	/// -1 until setupMissionField assigns the registry slot.
	/// </summary>
	[HideInInspector]
	public int Slot = -1;

	private void Start()
	{
		int width = Screen.width;
		int height = Screen.height;
		float num = Field[0].pixelInset.width;
		float num2 = Field[0].pixelInset.height;
		GUITexture[] icon = Icon;
		foreach (GUITexture gUITexture in icon)
		{
			// Icons sit at the field's lower-left corner, half its size in each axis from the
			// centre.
			gUITexture.transform.localPosition = new Vector3(0f - num / 2f / (float)width, 0f - num2 / 2f / (float)height, 2f);
		}
		Description.transform.localPosition = new Vector3(0f - num * 0.31f / (float)width, num2 * 0.24f / (float)height, 2f);
		BonusCar.transform.localPosition = new Vector3(0f - num * 0.182f / (float)width, 0f - num2 * 0.38f / (float)height, 2f);
		BonusReward.transform.localPosition = new Vector3(num * 0.129f / (float)width, 0f - num2 * 0.38f / (float)height, 2f);
		Reward.transform.localPosition = new Vector3(num * 0.355f / (float)width, 0f - num2 * 0.38f / (float)height, 2f);
	}

	public void SetDescription(string msg)
	{
		Description.text = msg;
	}

	public void SetBonusCar(CarName car)
	{
		BonusCar.text = gCarReg.CarsByName[car].Name;
	}

	public void SetBonusRewards(int[] rewards)
	{
		int num = 0;
		foreach (int num2 in rewards)
		{
			num += num2;
		}
		BonusReward.text = formatNumber(num);
	}

	/// <summary>
	/// Shows the skill bonus as a suffix, for example "4500(+10%)".
	/// </summary>
	public void SetMainReward(int reward, int skillEnhance)
	{
		Reward.text = formatNumber(reward) + ((skillEnhance > 0) ? ("(+" + skillEnhance + "%)") : string.Empty);
	}

	public void SetupField(CarCategory category, MissionDisplayTypes type, int rarity)
	{
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		switch (category)
		{
		case CarCategory.Common:
			num = 0;
			break;
		case CarCategory.Muscle:
			num = 1;
			break;
		case CarCategory.Wide:
			num = 2;
			break;
		case CarCategory.Sport:
			num = 3;
			break;
		case CarCategory.Luxury:
			num = 4;
			break;
		case CarCategory.Cargo:
			num = 5;
			break;
		}
		// The icon index is the enum value, so the Icon order must follow MissionDisplayTypes.
		num2 = (int)type;
		num3 = rarity;
		StartCoroutine(delayedCleanUp(num, num2, num3));
	}

	private IEnumerator delayedCleanUp(int fieldIndex, int iconIndex, int tagIndex)
	{
		// ClickArea stays null until this runs, 0.1 s after setup.
		yield return new WaitForSeconds(0.1f);
		for (int i = 0; i < Field.Length; i++)
		{
			if (i != fieldIndex)
			{
				Destroy(Field[i].gameObject);
			}
			else
			{
				ClickArea = Field[i];
			}
		}
		for (int j = 0; j < Icon.Length; j++)
		{
			if (j != iconIndex)
			{
				Destroy(Icon[j].gameObject);
			}
		}
		// Rarity 0 removes both tags, 1 keeps rare, and anything else keeps epic.
		if (tagIndex == 0)
		{
			Destroy(RarTag.gameObject);
			Destroy(EpicTag.gameObject);
		}
		else if (tagIndex == 1)
		{
			Destroy(EpicTag.gameObject);
		}
		else
		{
			Destroy(RarTag.gameObject);
		}
	}

	private string formatNumber(int number)
	{
		float num = number;
		string text = string.Empty;
		string text2 = string.Empty;
		// From 100000 the value is shown in thousands with two decimals, so 123456 becomes
		// "123.46k". Below that it shows ungrouped, for example "99999".
		if (num >= 100000f)
		{
			num /= 1000f;
			text = "k";
			text2 = "N2";
		}
		return num.ToString(text2).Replace(",", ".") + text;
	}
}
