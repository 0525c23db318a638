/*
 * Registers the game's fourteen skills with display names, costs, level caps and factors, and
 * stores each skill's level in PlayerPrefs. Skills is filled once by buildSkills and read by
 * SkillNames key everywhere else. SetSkillLevel and GetSkillLevel pass levels through gEncrypt.
 * Both key them by the string in skillRegNames at the enum's integer value, so enum values,
 * dictionary keys and array positions must stay aligned. GetPassiveSkillLevel derives passive
 * skills' levels from player state instead of storage. The six mission skills turn a stored level
 * into a reward bonus.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Integer values double as indices into skillRegNames and as the loop counter in ResetAllSkills,
/// so members must stay contiguous from 0.
/// </summary>
public enum SkillNames : int
{
    OwnersBenefit = 0,
    WorkBenefit = 1,
    ReinforcedChassie = 2,
    LargeTank = 3,
    Bargainer = 4,
    LuckyOvertake = 5,
    ccDouble = 6,
    PrAgent = 7,

    /// <summary>
    /// The m-prefixed members are the mission skills that getMissionRelatedSkill maps from
    /// MissionDisplayTypes.
    /// </summary>
    mTaxi = 8,
    mPizza = 9,
    mExpress = 10,
    mChauffeur = 11,
    mHeavy = 12,
    mTraining = 13,

    /// <summary>
    /// Equals the number of members above it; it gets no entry in Skills.
    /// </summary>
    NumberOfSkills = 14
}

public static class gSkillReg
{

    /// <summary>
    /// Built once by the static field initializer; its keys are every SkillNames member except
    /// NumberOfSkills.
    /// </summary>
    public static Dictionary<SkillNames, SkillStruct> Skills = buildSkills();

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each skill may be added only once here. Every
    /// entry's Name repeats its key, which ResetAllSkills relies on.
    /// </summary>
    private static Dictionary<SkillNames, SkillStruct> buildSkills()
    {
        Dictionary<SkillNames, SkillStruct> result = new Dictionary<SkillNames, SkillStruct>();

        // The two passive skills have LevelMax 100, and GetPassiveSkillLevel reads their level
        // from player state.
        result.Add(SkillNames.OwnersBenefit, new SkillStruct
        {
            Name = SkillNames.OwnersBenefit,
            shownNameEN = "Owner's Benefit",
            shownNameDE = "Eigentümer Bonus",
            FieldFileName = "field_ownersBenefit",
            Factor = 1.5f,
            Passive = true,
            Costs = new int[] { 500, 1500, 3000, 6000, 12000, 25000, 50000, 100000, 250000, 500000 },
            LevelMax = 100
        });

        result.Add(SkillNames.WorkBenefit, new SkillStruct
        {
            Name = SkillNames.WorkBenefit,
            shownNameEN = "Work Benefit",
            shownNameDE = "Arbeits-Bonus",
            FieldFileName = "field_workBenefit",
            Factor = 10f,
            Passive = true,
            Costs = new int[] { 500, 1500, 3000, 6000, 12000, 25000, 50000, 100000, 250000, 500000 },
            LevelMax = 100
        });

        result.Add(SkillNames.ReinforcedChassie, new SkillStruct
        {
            Name = SkillNames.ReinforcedChassie,
            shownNameEN = "Reinforced Chassie",
            shownNameDE = "Verstärkte Karosserie",
            FieldFileName = "field_reinforcedChassie",
            Factor = 10f,
            Passive = false,
            Costs = new int[] { 4750, 5250, 6500, 7250, 8000, 9000, 10500, 10750, 11250, 12750 },
            LevelMax = 10
        });

        result.Add(SkillNames.LargeTank, new SkillStruct
        {
            Name = SkillNames.LargeTank,
            shownNameEN = "Large Tank",
            shownNameDE = "Großer Tank",
            FieldFileName = "field_largeTank",
            Factor = 30f,
            Passive = false,
            Costs = new int[] { 4750, 5250, 6500, 7250, 8000, 9000, 10500, 10750, 11250, 12750 },
            LevelMax = 10
        });

        result.Add(SkillNames.Bargainer, new SkillStruct
        {
            Name = SkillNames.Bargainer,
            shownNameEN = "Bargainer",
            shownNameDE = "Feilscher",
            FieldFileName = "field_bargainer",
            Factor = 4f,
            Passive = false,
            Costs = new int[] { 8250, 8750, 9500, 9750, 10250, 11250, 12500, 14750, 15250, 15500 },
            LevelMax = 10
        });

        result.Add(SkillNames.LuckyOvertake, new SkillStruct
        {
            Name = SkillNames.LuckyOvertake,
            shownNameEN = "LuckyOvertake",
            shownNameDE = "Glücksmanöver",
            FieldFileName = "field_luckyOvertake",
            Factor = 2.5f,
            Passive = false,
            Costs = new int[] { 8250, 8750, 9500, 9750, 10250, 11250, 12500, 14750, 15250, 15500 },
            LevelMax = 10
        });

        result.Add(SkillNames.ccDouble, new SkillStruct
        {
            Name = SkillNames.ccDouble,
            shownNameEN = "Central City Cruiser",
            shownNameDE = "Central City Cruiser",
            FieldFileName = "field_ccCruiser",
            Factor = 1.8f,
            Passive = false,
            Costs = new int[] { 8250, 8750, 9500, 9750, 10250, 11250, 12500, 14750, 15250, 15500 },
            LevelMax = 10
        });

        // PrAgent caps at level 5, and its last five costs repeat 50000.
        result.Add(SkillNames.PrAgent, new SkillStruct
        {
            Name = SkillNames.PrAgent,
            shownNameEN = "PR-Agent",
            shownNameDE = "PR-Agent",
            FieldFileName = "field_PRAgent",
            Factor = 1f,
            Passive = false,
            Costs = new int[] { 14250, 21750, 29500, 38000, 49500, 50000, 50000, 50000, 50000, 50000 },
            LevelMax = 5
        });

        // Each mission skill uses Factor 4.5 in getMissionRewardEnhance: at level 2 the bonus is
        // 4.5 * 2 = 9.
        result.Add(SkillNames.mTaxi, new SkillStruct
        {
            Name = SkillNames.mTaxi,
            shownNameEN = "Tweaked Taximeter",
            shownNameDE = "Optimiertes Taximeter",
            FieldFileName = "field_mTaxi",
            Factor = 4.5f,
            Passive = false,
            Costs = new int[] { 8250, 8750, 9500, 9750, 10250, 11250, 12500, 14750, 15250, 15500 },
            LevelMax = 10
        });

        result.Add(SkillNames.mPizza, new SkillStruct
        {
            Name = SkillNames.mPizza,
            shownNameEN = "Thermo Bag",
            shownNameDE = "Thermo-Box",
            FieldFileName = "field_mPizza",
            Factor = 4.5f,
            Passive = false,
            Costs = new int[] { 8250, 8750, 9500, 9750, 10250, 11250, 12500, 14750, 15250, 15500 },
            LevelMax = 10
        });

        result.Add(SkillNames.mExpress, new SkillStruct
        {
            Name = SkillNames.mExpress,
            shownNameEN = "Traffic Crusher",
            shownNameDE = "Drängler",
            FieldFileName = "field_mExpress",
            Factor = 4.5f,
            Passive = false,
            Costs = new int[] { 8250, 8750, 9500, 9750, 10250, 11250, 12500, 14750, 15250, 15500 },
            LevelMax = 10
        });

        result.Add(SkillNames.mChauffeur, new SkillStruct
        {
            Name = SkillNames.mChauffeur,
            shownNameEN = "Security Guarantee",
            shownNameDE = "Sicherheitsversprechen",
            FieldFileName = "field_mChauffeur",
            Factor = 4.5f,
            Passive = false,
            Costs = new int[] { 8250, 8750, 9500, 9750, 10250, 11250, 12500, 14750, 15250, 15500 },
            LevelMax = 10
        });

        result.Add(SkillNames.mHeavy, new SkillStruct
        {
            Name = SkillNames.mHeavy,
            shownNameEN = "Shipper",
            shownNameDE = "Spediteur",
            FieldFileName = "field_mHeavy",
            Factor = 4.5f,
            Passive = false,
            Costs = new int[] { 8250, 8750, 9500, 9750, 10250, 11250, 12500, 14750, 15250, 15500 },
            LevelMax = 10
        });

        result.Add(SkillNames.mTraining, new SkillStruct
        {
            Name = SkillNames.mTraining,
            shownNameEN = "Master Mechanic",
            shownNameDE = "KFZ-Experte",
            FieldFileName = "field_mTraining",
            Factor = 4.5f,
            Passive = false,
            Costs = new int[] { 8250, 8750, 9500, 9750, 10250, 11250, 12500, 14750, 15250, 15500 },
            LevelMax = 10
        });
        return result;
    }

    /// <summary>
    /// Returns a passive skill's live level from player state, not the stored value. A non-passive
    /// skill logs a warning and returns 0. A passive skill without a case below logs an error and
    /// returns 0.
    /// </summary>
    public static int GetPassiveSkillLevel(SkillNames name)
    {
        if (Skills[name].Passive)
        {
            switch (name)
            {
                case SkillNames.OwnersBenefit:
                    return gPlayer.TotalCarsOwned;
                case SkillNames.WorkBenefit:
                    // Reports 0 whenever gMissionReg.ShouldReGenerate() is true; otherwise it
                    // reports the current player's count of successful missions.
                    return gMissionReg.ShouldReGenerate() ? 0 : gPlayer.Current.MissionsSuccessfulCount;
                default:
                    Debug.LogError("[gSkillReg]: Passive Skill doesn't reflect a read funciton!");
                    return 0;
            }
        }
        else
            Debug.LogWarning("[gSkillReg]: Try to read a passive skill level from a non passive marked skill.");
        // Reached only for non-passive skills, after the warning.
        return 0;
    }

    /// <summary>
    /// Multiplies the matching mission skill's Factor by the player's level. Mathf.RoundToInt
    /// rounds halves to the even integer, so level 1 gives 4.5 and rounds to 4, while level 3 gives
    /// 13.5 and rounds to 14.
    /// </summary>
    public static int getMissionRewardEnhance(MissionDisplayTypes type)
    {
        SkillNames skill = getMissionRelatedSkill(type);

        return Mathf.RoundToInt(Skills[skill].Factor * gPlayer.Current.SkillLevel(skill));
    }

    /// <summary>
    /// Maps each of six mission types one to one onto its mission skill.
    /// </summary>
    public static SkillNames getMissionRelatedSkill(MissionDisplayTypes type)
    {
        switch (type)
        {
            case MissionDisplayTypes.Taxi:
                return SkillNames.mTaxi;
            case MissionDisplayTypes.Pizza:
                return SkillNames.mPizza;
            case MissionDisplayTypes.Express:
                return SkillNames.mExpress;
            case MissionDisplayTypes.Chauffeur:
                return SkillNames.mChauffeur;
            case MissionDisplayTypes.Heavy:
                return SkillNames.mHeavy;
            case MissionDisplayTypes.Training:
                return SkillNames.mTraining;
            default:
                // Any other type yields 100, which is not a key in Skills. getMissionRewardEnhance
                // indexes Skills with this result, so it accepts only the six types above.
                return (SkillNames)100;
        }
    }

    /// <summary>
    /// Writes a stored level of 0 for every registered skill.
    /// </summary>
    public static void ResetAllSkills()
    {
        // Casts the counter to SkillNames, so it needs keys 0 to Count - 1 to exist; with 14
        // entries, i runs from 0 to 13.
        for (int i = 0, iC = Skills.Count; i < iC; i++)
        {
            // Name equals the key in every entry, so this passes (SkillNames)i straight on.
            SetSkillLevel(Skills[(SkillNames)i].Name, 0);
        }
    }

    /// <summary>
    /// Stores the level under the skill's registry name after gEncrypt.EncryptINT. loadSkillLevel
    /// reverses this with FromDB and then DecryptINT.
    /// </summary>
    public static void SetSkillLevel(SkillNames skill, int level)
    {
        // The enum's integer value is the index, e.g. mTaxi = 8 selects the ninth string.
        string name = skillRegNames[(int)skill];
        string data = gEncrypt.EncryptINT(level);

        SaveSkill(name, data);
    }

    /// <summary>
    /// Reads the stored level only; unlike GetPassiveSkillLevel, it never consults player state.
    /// </summary>
    public static int GetSkillLevel(SkillNames skill)
    {
        return loadSkillLevel(skill);
    }

    /// <summary>
    /// Both key and value pass through gEncrypt.ToDB, so a reader must apply ToDB to the key to
    /// find the entry.
    /// </summary>
    private static void SaveSkill(string name, string data)
    {
        PlayerPrefs.SetString(gEncrypt.ToDB(name), gEncrypt.ToDB(data));
    }

    /// <summary>
    /// Any exception while reading or decoding resets the stored level to 0 and returns 0.
    /// </summary>
    private static int loadSkillLevel(SkillNames skill)
    {
        int result = 0;
        try
        {
            // The key goes through ToDB exactly as SaveSkill wrote it, and FromDB then DecryptINT
            // undo the value side in reverse order.
            result = gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB(skillRegNames[(int)skill]))));
        }
        catch
        {
            result = 0;
            // Rewrites the entry so the next load finds a value written by SetSkillLevel.
            SetSkillLevel(skill, 0);
            Debug.LogWarning("[gPlayer]: Unable to read skill '" + Skills[skill].shownNameEN + "'!");
        }
        return result;
    }

    /// <summary>
    /// Storage keys indexed by SkillNames value, with the first 14 matching the enum members in the
    /// labeled order. Entries after index 13 have no SkillNames member in this enum. Reordering the
    /// array changes which stored entry each skill reads.
    /// </summary>
    public static readonly string[] skillRegNames = new string[]{
        "ji9j3GBUSGzKTzbg", //OwnersBenefit
        "WAolYnOiUoxWACfA", //WorkBenefit
        "ohxJvjBUYNWiFvIi", //ReinforcedChassie
        "uw7QyGarcNGS7H7B", //LargeTank
        "0dtXfvHwWJO4IJer", //Bargainer
        "kxpGhH17NxvfyFSS", //LuckyOvertake
        "VjUYVvnIkjSexW2Y", //ccDouble
        "ikKuhfDTqKoYJd7m", //PrAgent
        "Ip7Z1WvmvdGlQU5b", //mTaxi
        "7zMI4ueOk7YlXof2", //mPizza
        "fSgi7KOzziPAm7Hc", //mExpress
        "oUIumwQVUXSaBhrL", //mChauffeur
        "Vo5mJTYOIiYrePfT", //mHeavy
        "J6w8Wgwz15cEvJfX", //mTraining
        "FYMiXvNaUbSuJ5vJ",
        "t1D0RG9iSDkapzN6",
        "QzQxHCGOHfWruXrh",
        "Tz5kzYBwBxBNrv6I",
        "WO8JYMXFOVpiQ043",
        "Fz93dGYu0EV97jeS",
        "BXUxZCJKEZO8DskK",
        "sbWs1Q278DzdEFgS",
        "o3JIB9Aeadk9KG7V",
        "xqcjlFPEahI73q5K",
        "ZReDuFf7wwy4b1P0",
        "u7WaZwimAVf7Co5E",
    };
}
