/*
 * Holds a fixed catalogue of thirty missions, built once into a static list, and stores per-slot
 * mission offers as strings in PlayerPrefs. SaveMissionAtSlot writes a slot,
 * SaveMissionAtSlotAsDone can later stamp it with a completion flag, and the ReadSlot methods
 * parse it back through getSlotContent or scan it for flags. A separate timestamp key records when
 * offers were generated, so ShouldReGenerate can tell whether a calendar day has passed since
 * then. The remaining helpers map a mission type to its localized main description and to its
 * allowed car categories, and scale a reward by rarity.
 */
using UnityEngine;
using System.Collections.Generic;

public static class gMissionReg
{
    #region missionReg Variables
    /// <summary>
    /// Filled by buildMissionList in the static initializer, so the catalogue is built once, on
    /// first use of the class. The list is public and mutable, so any change made through it is
    /// seen by every later reader.
    /// </summary>
    public static List<MissionProperties> Missions = buildMissionList();
    #endregion

    #region missionReg Methods
	/// <summary>
	/// Returns a new list of thirty entries in a fixed order: eight taxi, four pizza, four express,
	/// four chauffeur, four heavy and six training missions. Every entry excludes the same two car
	/// names, has RarAble set and carries a RewardOptional array of exactly five values, with
	/// unused slots set to zero.
	/// </summary>
	private static List<MissionProperties> buildMissionList ()
    {
        List<MissionProperties> missions = new List<MissionProperties>();

        // An empty DescriptionEN or DescriptionDE here is set explicitly and matches the
        // string.Empty default in MissionProperties.
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_taxi_01",
            InternalMissionName = "cc02_taxi_001",
            Type = MissionDisplayTypes.Taxi,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1050,
            RewardOptional = new int[] { 500, 750, 500, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_taxi_02",
            InternalMissionName = "cc02_taxi_002",
            Type = MissionDisplayTypes.Taxi,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1050,
            RewardOptional = new int[] { 500, 750, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_taxi_03",
            InternalMissionName = "cc02_taxi_003",
            Type = MissionDisplayTypes.Taxi,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1050,
            RewardOptional = new int[] { 500, 750, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_taxi_04",
            InternalMissionName = "cc02_taxi_004",
            Type = MissionDisplayTypes.Taxi,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1050,
            RewardOptional = new int[] { 500, 1000, 0, 0, 0 },
            RarAble = true,
            DescriptionEN =
@"There are no orders for a cab right now. Go find a passenger
on your own.",
            DescriptionDE =
@"Derzeit gibt es keine Aufträge des Taxi-Service. Suchen Sie selbst
nach einem Fahrgast."
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_taxi_05",
            InternalMissionName = "cc02_taxi_005",
            Type = MissionDisplayTypes.Taxi,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1050,
            RewardOptional = new int[] { 500, 750, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_taxi_06",
            InternalMissionName = "cc02_taxi_006",
            Type = MissionDisplayTypes.Taxi,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1050,
            RewardOptional = new int[] { 500, 750, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_taxi_07",
            InternalMissionName = "cc02_taxi_007",
            Type = MissionDisplayTypes.Taxi,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1050,
            RewardOptional = new int[] { 750, 500, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_taxi_08",
            InternalMissionName = "cc02_taxi_008",
            Type = MissionDisplayTypes.Taxi,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1050,
            RewardOptional = new int[] { 500, 750, 1250, 0, 0 },
            RarAble = true,
            DescriptionEN =
@"Help out a college of yours by driving his passengers to the
taxi station.",
            DescriptionDE =
@"Helfen Sie einem Taxi-Kollegen aus, indem Sie seine Fahrgäste zur
Sammelstelle bringen."
        });
        // The pizza missions share a RewardMain of 1500, higher than the 1050 of the taxi missions
        // above.
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_pizza_01",
            InternalMissionName = "cc02_pizza_001",
            Type = MissionDisplayTypes.Pizza,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1500,
            RewardOptional = new int[] { 750, 750, 0, 0, 0 },
            RarAble = true,
            DescriptionEN =
@"A pizza delivery boy lost some boxes on his way. Quickly collect
and deliver them on his demand.",
            DescriptionDE =
@"Einem Pizzalieferanten sind einige Pizzen auf seinem Weg abhanden
gekommen. Sammeln Sie diese schnell auf und liefern Sie sie ab."
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_pizza_02",
            InternalMissionName = "cc02_pizza_002",
            Type = MissionDisplayTypes.Pizza,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1500,
            RewardOptional = new int[] { 750, 750, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_pizza_03",
            InternalMissionName = "cc02_pizza_003",
            Type = MissionDisplayTypes.Pizza,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1500,
            RewardOptional = new int[] { 750, 950, 0, 0, 0 },
            RarAble = true,
            DescriptionEN =
@"A restaurant owner is worried about his competition.
Gather some intelligence for him.",
            DescriptionDE =
@"Sammeln Sie im Auftrag eines besorgten Restaurantbesitzers Infor-
mation über seine Konkurrenz."
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_pizza_04",
            InternalMissionName = "cc02_pizza_004",
            Type = MissionDisplayTypes.Pizza,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1500,
            RewardOptional = new int[] { 800, 850, 0, 0, 0 },
            RarAble = true,
            DescriptionEN =
@"A recently opened pizzeria wants to do deliveries but forgot
some essentials. Go find the ingredients quickly.",
            DescriptionDE =
@"Eine neueröffnete Pizzeria möchte Pizzen ausliefern, jedoch fehlt
es an allem. Helfen Sie, indem Sie die Zutaten besorgen."
        });
        // The express missions all pay a RewardMain of 1900.
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_express_01",
            InternalMissionName = "cc02_express_001",
            Type = MissionDisplayTypes.Express,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1900,
            RewardOptional = new int[] { 550, 750, 750, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_express_02",
            InternalMissionName = "cc02_express_002",
            Type = MissionDisplayTypes.Express,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1900,
            RewardOptional = new int[] { 550, 550, 750, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_express_03",
            InternalMissionName = "cc02_express_003",
            Type = MissionDisplayTypes.Express,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1900,
            RewardOptional = new int[] { 850, 550, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_express_04",
            InternalMissionName = "cc02_express_004",
            Type = MissionDisplayTypes.Express,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1900,
            RewardOptional = new int[] { 850, 1200, 0, 0, 0 },
            RarAble = true,
            DescriptionEN =
@"A delivery boy lost a few packages on his way. Help him with
collecting the items.",
            DescriptionDE =
@"Ein Zusteller hat auf seinem Weg einige Sendungen verloren. Helfen
Sie ihm und sammeln Sie die verlorenen Briefe wieder ein."
        });
        // The chauffeur scene and mission names carry the W01 and cc01 prefixes, unlike the W02
        // and cc02 entries around them. These missions pay the largest RewardMain in the list,
        // 3500.
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W01_chauffeur_01",
            InternalMissionName = "cc01_chauffeur_001",
            Type = MissionDisplayTypes.Chauffeur,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 3500,
            RewardOptional = new int[] { 850, 1500, 1250, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W01_chauffeur_02",
            InternalMissionName = "cc01_chauffeur_002",
            Type = MissionDisplayTypes.Chauffeur,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 3500,
            RewardOptional = new int[] { 1250, 1650, 0, 0, 0 },
            RarAble = true,
            DescriptionEN =
@"A chauffeur service wants to hire a driver for a business lunch
meeting. Pick up your passengers.",
            DescriptionDE =
@"Für ein geplantes Geschäftsessen sucht ein Chauffeur-Dienst einen
Fahrer. Nehmen Sie den Auftrag an und holen Sie die Gäste ab."
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W01_chauffeur_03",
            InternalMissionName = "cc01_chauffeur_003",
            Type = MissionDisplayTypes.Chauffeur,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 3500,
            RewardOptional = new int[] { 1200, 2050, 0, 0, 0 },
            RarAble = true,
            DescriptionEN =
@"Your reputation rose. A business man want to hire you for
driving him and his spouse to lunch.",
            DescriptionDE =
@"Ihre Chauffeursqualitäten haben sich herumgesprochen. Ein Manager
bucht Sie für eine Fahrt zu seinem Abendtermin."
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W01_chauffeur_04",
            InternalMissionName = "cc01_chauffeur_004",
            Type = MissionDisplayTypes.Chauffeur,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 3500,
            RewardOptional = new int[] { 1050, 2500, 0, 0, 0 },
            RarAble = true,
            DescriptionEN =
@"A politician lost sensitive documents on his way to the hotel.
Help him to track and collect them.",
            DescriptionDE =
@"Ein Politiker hat auf der Fahrt vom Flughafen zum Hotel brisante
Dokumente verloren. Helfen Sie diese zu besorgen."
        });
        // The heavy missions all pay a RewardMain of 2250.
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_heavy_01",
            InternalMissionName = "cc02_heavy_001",
            Type = MissionDisplayTypes.Heavy,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 2250,
            RewardOptional = new int[] { 850, 1100, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_heavy_02",
            InternalMissionName = "cc02_heavy_002",
            Type = MissionDisplayTypes.Heavy,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 2250,
            RewardOptional = new int[] { 850, 1250, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_heavy_03",
            InternalMissionName = "cc02_heavy_003",
            Type = MissionDisplayTypes.Heavy,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 2250,
            RewardOptional = new int[] { 850, 1050, 0, 0, 0 },
            RarAble = true,
            DescriptionEN =
@"A courier delivered several packages to wrong addresses and
needs you to help him out to correct his mistakes.",
            DescriptionDE =
@"Ein Spediteur hat versehentlich einige Lieferungen an falsche
Adressen geliefert und bittet Sie dies eilig zu korrigieren."
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W02_heavy_04",
            InternalMissionName = "cc02_heavy_004",
            Type = MissionDisplayTypes.Heavy,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 2250,
            RewardOptional = new int[] { 850, 1250, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        // For the training entries, InternalMissionName follows a score pattern rather than
        // repeating the scene's type word. They all pay a RewardMain of 1750.
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W03_training_01",
            InternalMissionName = "cc03_score_001",
            Type = MissionDisplayTypes.Training,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1750,
            RewardOptional = new int[] { 650, 850, 850, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W03_training_02",
            InternalMissionName = "cc03_score_002",
            Type = MissionDisplayTypes.Training,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1750,
            RewardOptional = new int[] { 1250, 1250, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W03_training_03",
            InternalMissionName = "cc03_score_003",
            Type = MissionDisplayTypes.Training,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1750,
            RewardOptional = new int[] { 650, 1250, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W03_training_04",
            InternalMissionName = "cc03_score_004",
            Type = MissionDisplayTypes.Training,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1750,
            RewardOptional = new int[] { 650, 1050, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W03_training_05",
            InternalMissionName = "cc03_score_005",
            Type = MissionDisplayTypes.Training,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1750,
            RewardOptional = new int[] { 650, 850, 1050, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        missions.Add(new MissionProperties
        {
            InternalSceneName = "CC_W03_training_06",
            InternalMissionName = "cc03_score_006",
            Type = MissionDisplayTypes.Training,
            CarsExclude = new CarName[] { CarName.Civic86, CarName.Ocativa },
            RewardMain = 1750,
            RewardOptional = new int[] { 650, 1150, 0, 0, 0 },
            RarAble = true,
            DescriptionEN = "",
            DescriptionDE = ""
        });
        return missions;
    }
    /// <summary>
    /// Grows by one with each PrAgent skill level of the current player. For example, skill level 2
    /// gives 6 + 2 = 8.
    /// </summary>
    public static int TotalMissionCount
    {
        get
        {
            return 6 + gPlayer.Current.SkillLevel(SkillNames.PrAgent);
        }
    }
    #endregion

    #region Save/Read Methods
    /// <summary>
    /// Each marker is exactly twelve characters long. That length matches the twelve characters
    /// SaveMissionAtSlotAsDone strips, so marking a slot done keeps the stored string the same
    /// length.
    /// </summary>
    static readonly string[] SuccessFlags = new string[]
    {
        "35bJU0jfHi0I", "UdpJ5yebZi2s", "dq3BXDXHGF0b", "1d9mOiovgPyL", "oVa521lYWE3L", 
        "iQuT2IFHlp4X", "dDAlgMGkgkvh", "WUiIciOJx7wA", "CoTMkV5gtzTY", "nqoMjkAU5tFg",
        "GAXqoQLidgWp", "YDu50llxCflp", "yYEOXqPcA8IB", "IiVNOX00aOxv", "wX2H9hvS3LRf"
    };
    /// <summary>
    /// These also have twelve characters each. ReadSlotDoneState checks them only after no success
    /// marker has been found.
    /// </summary>
    static readonly string[] FailFlags = new string[]
    {
        "jMvkFa8wUuNO", "VWP8swRKXdNI", "CHsaXpnWf8qj", "gA0d13y0FQ4F", "zgVnxiRwDnZn",
        "JjBqkXdG9aX2", "6ByPm2gmfARd", "h3732BdM52Yg", "FJ0WsVsKThZ1", "xlS2Y5wFZVPa",
        "3VZAr52nx2Nj", "n6LXXic30Iqv", "xJMsa9FE2Qrw", "E4Z4Me7nViSZ", "Bwlsw9qyhbZt"
    };
    /// <summary>
    /// Builds the slot string in this layout: four random characters, then the four encrypted
    /// fields joined by x0f, then a trailing x0f, twelve random characters and a six-character
    /// random suffix. getSlotContent relies on this exact layout: it drops the first four
    /// characters and splits on x0f.
    /// </summary>
    public static void SaveMissionAtSlot(int slot, int missionIndex, CarCategory category, CarName car, int rarity)
    {
        // The random prefix and suffix carry no data. Only their lengths matter, since readers
        // skip the first four characters and the done marker replaces the last twelve.
        string PrefixHash = gEncrypt.GetRndChars(4);
        string SuffixHash = gEncrypt.GetRndChars(6);
        string SlotIndex = slot.ToString();
        // The category and car enums are stored as their integer values. The matching readers cast
        // the decrypted integer back to the enum.
        string Data = gEncrypt.EncryptINT(missionIndex) + "x0f" +
            gEncrypt.EncryptINT((int)category) + "x0f" +
            gEncrypt.EncryptINT((int)car) + "x0f" +
            gEncrypt.EncryptINT(rarity) + "x0f" +
            gEncrypt.GetRndChars(12);
        // Writing a slot again overwrites the whole entry under that key, including any done
        // marker already in it.
        PlayerPrefs.SetString("RAM_DAC_" + SlotIndex, PrefixHash + Data + SuffixHash);
    }
    /// <summary>
    /// Must be called only after SaveMissionAtSlot has written the slot. If the key holds fewer
    /// than twelve characters, Remove throws.
    /// </summary>
    public static void SaveMissionAtSlotAsDone(int slot, bool successful)
    {
        string SlotKey = "RAM_DAC_" + slot.ToString();
        string OldData = PlayerPrefs.GetString(SlotKey);
        // Strips the last twelve characters, which are the six-character suffix plus the last six
        // random pad characters, and appends one marker picked at random from the matching array.
        // The string length stays the same. Calling this again replaces the previous marker,
        // because that marker is now the last twelve characters.
        string NewData = OldData.Remove(OldData.Length - 12, 12) + (successful ?
            SuccessFlags[Random.Range(0, SuccessFlags.Length)] : FailFlags[Random.Range(0, FailFlags.Length)]);
        PlayerPrefs.SetString(SlotKey, NewData);
    }
    /// <summary>
    /// This and the three readers below each fetch and split the stored string anew. Each picks one
    /// of the first four parts, in the order SaveMissionAtSlot wrote them.
    /// </summary>
    public static int ReadSlotIndex(int slot)
    {
        return gEncrypt.DecryptINT(getSlotContent(slot)[0]);
    }
    public static CarCategory ReadSlotCategory(int slot)
    {
        return (CarCategory)gEncrypt.DecryptINT(getSlotContent(slot)[1]);
    }
    public static CarName ReadSlotBonusCar(int slot)
    {
        return (CarName)gEncrypt.DecryptINT(getSlotContent(slot)[2]);
    }
    public static int ReadSlotRarity(int slot)
    {
        return gEncrypt.DecryptINT(getSlotContent(slot)[3]);
    }
    /// <summary>
    /// Returns 2 for success, 1 for failure and 0 for a slot not yet marked or never saved. An
    /// unsaved key reads as an empty string, which contains no marker.
    /// </summary>
    public static int ReadSlotDoneState(int slot)
    {
        string SlotKey = "RAM_DAC_" + slot.ToString();
        string Content = PlayerPrefs.GetString(SlotKey);
        // Success markers are checked first. If the string holds markers from both arrays, the
        // result is 2.
        foreach (string flag in SuccessFlags) if (Content.Contains(flag)) return 2;
        foreach (string flag in FailFlags) if (Content.Contains(flag)) return 1; 
        return 0;
    }
    /// <summary>
    /// Returns five parts for a slot written by SaveMissionAtSlot. Parts 0 to 3 are the encrypted
    /// fields, and part 4 is the random tail or the done marker.
    /// </summary>
    static string[] getSlotContent(int slot)
    {
        string SlotKey = "RAM_DAC_" + slot.ToString();
        string RawContent = PlayerPrefs.GetString(SlotKey);
        // Reading a slot that was never saved throws here, because the empty string returned for a
        // missing key has fewer than four characters to remove.
        RawContent = RawContent.Remove(0, 4);
        // StringSplitOptions.None keeps empty parts, so the field indices stay fixed even if a
        // part is empty.
        return RawContent.Split(new string[] { "x0f" }, System.StringSplitOptions.None);
    }
    /// <summary>
    /// Stores the current local time as a Windows file time, which is a count of 100-nanosecond
    /// ticks. Both the key and the value pass through gEncrypt.ToDB, and ShouldReGenerate reads the
    /// value back with the same key.
    /// </summary>
    public static void SetGenerateStamp()
    {
        long time = System.DateTime.Now.ToFileTime();
        PlayerPrefs.SetString(gEncrypt.ToDB("RSjQYwbd"), gEncrypt.ToDB(time.ToString()));
    }
    /// <summary>
    /// Returns true when no stamp exists, or when the stored stamp falls before midnight at the
    /// start of today. That is, new offers are due once per calendar day, not once per 24 hours.
    /// </summary>
    public static bool ShouldReGenerate()
    {
        if (PlayerPrefs.HasKey(gEncrypt.ToDB("RSjQYwbd")))
        {
            // Reverses SetGenerateStamp: the value is decoded with FromDB, parsed as a long and
            // converted back to local time. long.Parse throws if the decoded text is not a number.
            System.DateTime timeStamp = System.DateTime.FromFileTime(long.Parse(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("RSjQYwbd")))));
            System.DateTime now = System.DateTime.Today;
            // A stamp taken at 23:00 yesterday is earlier than today's midnight, so the result is
            // true. A stamp taken at 08:00 today is not earlier, so the result is false.
            bool reGenerate = timeStamp < now;
            if (reGenerate == false)
            {
                System.DateTime nextReset = now;
                if (nextReset < System.DateTime.Now)
                {
                    nextReset = nextReset.AddDays(1);
                }
            }
            return reGenerate;
        }
        // With no stamp stored yet, for example on a first run, generation is always requested.
        return true;
    }
    #endregion

    /// <summary>
    /// Returns the shared main text for a mission type, unlike the per-mission DescriptionEN and
    /// DescriptionDE fields.
    /// </summary>
    public static string GetMainDescription(MissionDisplayTypes type)
    {
        // German text is chosen only when SysLang is exactly "German". Any other value, including
        // other spellings, gets English.
        bool german = gSys.Info.SysLang == "German";
        string desENG;
        string desDEU;
        switch (type)
        {
            case MissionDisplayTypes.Taxi:
                desENG =
@"Go work for the local cab service. Pick up your passengers and drop
them off safely at their requested destination.";
                desDEU =
@"Arbeiten Sie für den lokalen Taxi-Service, indem Sie Fahrgäste ab-
holen und sie sicher zu ihrem Zielort fahren.";
                break;
            case MissionDisplayTypes.Pizza:
                desENG =
@"A pizza restaurant is looking for a delivery boy.
Deliver the pizzas as long as they are still hot.";
                desDEU =
@"Eine Pizzeria sucht einen Fahrer. Springen Sie ein und liefern Sie
die Pizzen, solangen Sie noch warm sind, aus.";
                break;
            case MissionDisplayTypes.Express:
                desENG =
@"You accepted to deliver an package for the local post. The express
parcel needs to be delivered in time to the right address.";
                desDEU =
@"Erledigen Sie einen Auftrag der Post, indem Sie eine Express-
Sendung pünktlich an die Zieladresse zustellen.";
                break;
            case MissionDisplayTypes.Chauffeur:
                desENG =
@"A chauffeur service is looking for a driver experienced with VIPs.
Enter a limosine and carry out the contract.";
                desDEU =
@"Ein Chauffeur-Dienst sucht einen im Umgang mit VIPs erfahrenen
Fahrer. Steigen Sie in eine Limosine und erfüllen Sie den Auftrag.";
                break;
            case MissionDisplayTypes.Heavy:
                desENG =
@"A local shipping company placed an order which you have to fulfill.
Go ship the freight.";
                desDEU =
@"Ein lokales Speditionsunternehmen hat einen Lieferauftrag ausge-
schrieben. Erledigen Sie ihn indem Sie die Fracht ausliefern.";
                break;
            case MissionDisplayTypes.Training:
                desENG =
@"Use the opportunity and visit this training course to renew your
driving skills.";
                desDEU =
@"Besuchen Sie einen Fortbildungskurs. Nutzen Sie diese Gelegenheit
um Ihr fahrerisches Können aufzufrischen.";
                break;
            // A type not listed above gets the same placeholder text in both languages.
            default:
                desENG = "UNABLE TO FIND A VALID MISSION DESCRIPTION";
                desDEU = "UNABLE TO FIND A VALID MISSION DESCRIPTION";
                break;
        }
        return german ? desDEU : desENG;
    }
    /// <summary>
    /// Multiplies the reward by 3 for rarity 2 and by 1.5 for rarity 1, then rounds to the nearest
    /// integer. Any other rarity value leaves the reward unchanged.
    /// </summary>
    public static int getAbsReward(int reward, int rarity)
    {
        // For a reward of 1050: rarity 2 gives 3150, rarity 1 gives 1575, and rarity 0 gives 1050.
        // Values halfway between two integers round to the even one, as Mathf.RoundToInt does.
        return Mathf.RoundToInt(rarity == 2 ? reward * 3 : rarity == 1 ? reward * 1.5f : reward);
    }
    /// <summary>
    /// Each call returns a new array, so a caller can modify the result without affecting later
    /// calls.
    /// </summary>
    public static CarCategory[] GetAllowedCategories(MissionDisplayTypes MissionType)
    {
        switch (MissionType)
        {
            case MissionDisplayTypes.Taxi:
                return new CarCategory[]{ CarCategory.Common, CarCategory.Wide };
            case MissionDisplayTypes.Pizza:
                return new CarCategory[]{ CarCategory.Common, CarCategory.Muscle, CarCategory.Sport };
            case MissionDisplayTypes.Express:
                return new CarCategory[]{ CarCategory.Sport, CarCategory.Muscle };
            case MissionDisplayTypes.Chauffeur:
                return new CarCategory[]{ CarCategory.Luxury };
            case MissionDisplayTypes.Heavy:
                return new CarCategory[]{ CarCategory.Wide, CarCategory.Cargo };
            case MissionDisplayTypes.Training:
                // Training allows every category except Common.
                return new CarCategory[]{ CarCategory.Muscle, CarCategory.Wide, CarCategory.Sport, CarCategory.Luxury, CarCategory.Cargo };
            default:
                // Any other type allows all six categories listed here.
                return new CarCategory[]{ CarCategory.Common, CarCategory.Muscle, CarCategory.Wide, CarCategory.Sport, CarCategory.Luxury, CarCategory.Cargo };
        }
    }
}

/// <summary>
/// Mission properties
/// </summary>
public class MissionProperties
{
    /// <summary>
    /// Scene and mission names are stored together as a pair, and each list entry gives a distinct
    /// value for each.
    /// </summary>
    public string InternalSceneName;
    public string InternalMissionName;
    /// <summary>
    /// The type selects both the main description in GetMainDescription and the car categories in
    /// GetAllowedCategories.
    /// </summary>
    public MissionDisplayTypes Type;
    /// <summary>
    /// Every entry in the catalogue lists the same two car names here.
    /// </summary>
    public CarName[] CarsExclude;
    public int RewardMain;
    /// <summary>
    /// Every catalogue entry supplies five values, with trailing zeros where fewer are used.
    /// </summary>
    public int[] RewardOptional;
    /// <summary>
    /// Set to true for every entry in the catalogue.
    /// </summary>
    public bool RarAble;
    /// <summary>
    /// Defaults to string.Empty, so an entry that omits its descriptions still reads as an empty
    /// string rather than null.
    /// </summary>
    public string DescriptionEN = string.Empty;
    public string DescriptionDE = string.Empty;
}
