/*
 * One mission row. MissionBrowser fills its texts through the Set methods, and SetupField picks
 * the category background, type icon and rarity tag. The unused alternatives are destroyed a tenth
 * of a second later. The kept background becomes ClickArea, which stays null until then.
 */
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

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

	[HideInInspector]
	public int Slot = -1;

	private void Start()
	{
		int width = Screen.width;
		int height = Screen.height;
		// Every position derives from the first background's pixel size, converted to viewport
		// units by the screen size.
		float fieldWidth = Field[0].pixelInset.width;
		float fieldHeight = Field[0].pixelInset.height;
		foreach (GUITexture icon in Icon)
		{
			icon.transform.localPosition = new Vector3(-fieldWidth / 2f / width, -fieldHeight / 2f / height, 2f);
		}
		Description.transform.localPosition = new Vector3(-fieldWidth * 0.31f / width, fieldHeight * 0.24f / height, 2f);
		BonusCar.transform.localPosition = new Vector3(-fieldWidth * 0.182f / width, -fieldHeight * 0.38f / height, 2f);
		BonusReward.transform.localPosition = new Vector3(fieldWidth * 0.129f / width, -fieldHeight * 0.38f / height, 2f);
		Reward.transform.localPosition = new Vector3(fieldWidth * 0.355f / width, -fieldHeight * 0.38f / height, 2f);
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
		// Shows the sum of all optional rewards.
		int total = 0;
		foreach (int reward in rewards)
		{
			total += reward;
		}
		BonusReward.text = formatNumber(total);
	}

	public void SetMainReward(int reward, int skillEnhance)
	{
		Reward.text = formatNumber(reward) + ((skillEnhance > 0) ? ("(+" + skillEnhance + "%)") : string.Empty);
	}

	/// <summary>
	/// Categories without a case use background 0.
	/// </summary>
	public void SetupField(CarCategory category, MissionDisplayTypes type, int rarity)
	{
		int fieldIndex = 0;
		switch (category)
		{
		case CarCategory.Common:
			fieldIndex = 0;
			break;
		case CarCategory.Muscle:
			fieldIndex = 1;
			break;
		case CarCategory.Wide:
			fieldIndex = 2;
			break;
		case CarCategory.Sport:
			fieldIndex = 3;
			break;
		case CarCategory.Luxury:
			fieldIndex = 4;
			break;
		case CarCategory.Cargo:
			fieldIndex = 5;
			break;
		}
		// The icon index is the numeric value of the display type, so Icon must be ordered like
		// MissionDisplayTypes.
		StartCoroutine(delayedCleanUp(fieldIndex, (int)type, rarity));
	}

	private IEnumerator delayedCleanUp(int fieldIndex, int iconIndex, int tagIndex)
	{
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
		// Rarity 0 removes both tags, 1 keeps RarTag, and any other value keeps EpicTag.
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

	/// <summary>
	/// Values from 100000 up are shown in thousands with two decimals, so 250000 shows as 250.00k.
	/// Smaller values print without grouping, so 99999 shows as 99999. Commas become dots.
	/// </summary>
	private string formatNumber(int number)
	{
		float value = number;
		string suffix = string.Empty;
		string format = string.Empty;
		if (value >= 100000f)
		{
			value /= 1000f;
			suffix = "k";
			format = "N2";
		}
		return value.ToString(format).Replace(",", ".") + suffix;
	}
}
