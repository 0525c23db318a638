using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The car registry: every car the player can own, with its shop
/// and driving values, by name and by category.
/// </summary>
public static class gCarReg {

#region registry

	/// <summary>
	/// Every car by its name.
	/// </summary>
	public static Dictionary<CarName, CarProperties> CarsByName = new Dictionary<CarName, CarProperties>();

	/// <summary>
	/// The cars of each category in buying order; each list starts with its category's base value (100, 200 .. 600).
	/// </summary>
	public static Dictionary<CarCategory, List<CarName>> CarsByCategory = new Dictionary<CarCategory, List<CarName>>();

	static gCarReg() {
		// car, category, shown name, price, top speed (km/h), armour, tank, points rating, time rating
		add(CarName.Civic86, CarCategory.Common, "Kiwi '86", 0, 120f, 100, 80, 0.0f, 1.0f);
		add(CarName.GMK2, CarCategory.Common, "GMK2", 5000, 126f, 110, 85, 0.02f, 0.98f);
		add(CarName.Ocativa, CarCategory.Common, "Ocativa", 7500, 132f, 120, 90, 0.04f, 0.96f);
		add(CarName.Mazda626, CarCategory.Common, "Mazda626", 10000, 138f, 130, 95, 0.06f, 0.94f);
		add(CarName.Crown, CarCategory.Common, "Crown", 12500, 144f, 140, 100, 0.08f, 0.92f);
		add(CarName.AR159Ti, CarCategory.Common, "AR159Ti", 15000, 150f, 150, 105, 0.1f, 0.9f);
		add(CarName.Impala, CarCategory.Common, "Impala", 17500, 156f, 160, 110, 0.12f, 0.88f);
		add(CarName.A4Avant, CarCategory.Common, "A4Avant", 20000, 162f, 170, 115, 0.14f, 0.86f);
		add(CarName.Javelin, CarCategory.Muscle, "Javelin", 15000, 160f, 130, 90, 0.15f, 0.95f);
		add(CarName.Chevelle67, CarCategory.Muscle, "Chevelle67", 21000, 168f, 142, 95, 0.17f, 0.93f);
		add(CarName.BuickGSX, CarCategory.Muscle, "BuickGSX", 27000, 176f, 154, 100, 0.19f, 0.91f);
		add(CarName.Mustang65, CarCategory.Muscle, "Mustang65", 33000, 184f, 166, 105, 0.21f, 0.89f);
		add(CarName.Durango98, CarCategory.Wide, "Durango98", 20000, 150f, 180, 110, 0.1f, 1.0f);
		add(CarName.JeepKK, CarCategory.Wide, "JeepKK", 27000, 156f, 195, 120, 0.12f, 0.98f);
		add(CarName.Escalade, CarCategory.Wide, "Escalade", 34000, 162f, 210, 130, 0.14f, 0.96f);
		add(CarName.LandRoverSC, CarCategory.Wide, "LandRoverSC", 41000, 168f, 225, 140, 0.16f, 0.94f);
		add(CarName.Fiero, CarCategory.Sport, "Fiero", 40000, 200f, 110, 75, 0.3f, 0.85f);
		add(CarName.Testarossa, CarCategory.Sport, "Testarossa", 55000, 210f, 120, 80, 0.32f, 0.83f);
		add(CarName.SkylineR34, CarCategory.Sport, "SkylineR34", 70000, 220f, 130, 85, 0.34f, 0.81f);
		add(CarName.Viper12, CarCategory.Sport, "Viper12", 85000, 230f, 140, 90, 0.36f, 0.79f);
		add(CarName.C300, CarCategory.Luxury, "C300", 50000, 170f, 150, 95, 0.2f, 0.9f);
		add(CarName.ArnageT, CarCategory.Luxury, "ArnageT", 65000, 178f, 162, 103, 0.22f, 0.88f);
		add(CarName.TownCar, CarCategory.Luxury, "TownCar", 80000, 186f, 174, 111, 0.24f, 0.86f);
		add(CarName.MBS500, CarCategory.Luxury, "MBS500", 95000, 194f, 186, 119, 0.26f, 0.84f);
		add(CarName.Vandura, CarCategory.Cargo, "Vandura", 30000, 130f, 220, 120, 0.05f, 1.1f);
		add(CarName.Syclone, CarCategory.Cargo, "Syclone", 39000, 135f, 240, 130, 0.07f, 1.08f);
		add(CarName.Savannah, CarCategory.Cargo, "Savannah", 48000, 140f, 260, 140, 0.09f, 1.06f);
		add(CarName.DRam3500, CarCategory.Cargo, "DRam3500", 57000, 145f, 280, 150, 0.11f, 1.04f);
	}

	private static void add(CarName car, CarCategory category, string name, int price, float kmh, int life, int fuel, float ratingPoints, float ratingTime) {
		string id = car.ToString();
		CarsByName.Add(car, new CarProperties {
			Name = name,
			Category = category,
			loadingName = id,
			PurchasePrice = price,
			FormattedPrice = string.Empty,
			Sku = "car_" + id.ToLower(),
			PPKey = "cPP" + id + "k" + (int)car,
			OwnedKey = "own:" + id + ":" + (int)car,
			KmhLimit = kmh,
			LifePool = life,
			FuelCapacity = fuel,
			RatingPoints = ratingPoints,
			RatingTime = ratingTime
		});
		if(!CarsByCategory.ContainsKey(category)) { CarsByCategory.Add(category, new List<CarName>()); }
		CarsByCategory[category].Add(car);
	}

#endregion
}

/// <summary>
/// One car of the registry.
/// </summary>
public class CarProperties {
	public string Name;
	public CarCategory Category;
	/// <summary>
	/// The prefab name under Player/, PlayerMenu/ and PlayerTex/.
	/// </summary>
	public string loadingName;
	public int PurchasePrice;
	/// <summary>
	/// The store's price text for the in-app purchase; empty when the store gave none.
	/// </summary>
	public string FormattedPrice;
	public string Sku;
	public string PPKey;
	/// <summary>
	/// Stored under PPKey when the car is owned; ':' never occurs in GetRndChars' filler.
	/// </summary>
	public string OwnedKey;
	public float KmhLimit;
	public int LifePool;
	public int FuelCapacity;
	public float RatingPoints;
	public float RatingTime;
}
