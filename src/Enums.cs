/// <summary>
/// Declares shared enumerations for blinker states, car categories, car identities, debug consent
/// location modes, mission display kinds, screen size tiers and wheel positions; all but CarName
/// take implicit values counting up from zero.
/// </summary>
public enum BlinkerModes {
	Off,
	Hazard,
	Left,
	Right
}

public enum CarCategory {
	Common,
	Muscle,
	Wide,
	Sport,
	Luxury,
	Cargo,
	Undefined
}

/// <summary>
/// Members carry explicit, gapped values grouped in hundreds, so a stored or cast number maps by
/// value, not by position.
/// </summary>
public enum CarName {
	Default = 0,
	/// <summary>
	/// Outside every category's hundreds band and not in the registry.
	/// </summary>
	AlienRacer = 1,
	Civic86 = 100,
	GMK2 = 105,
	Ocativa = 110,
	Mazda626 = 115,
	Crown = 120,
	AR159Ti = 125,
	Impala = 130,
	A4Avant = 150,
	Javelin = 200,
	Chevelle67 = 205,
	BuickGSX = 210,
	Mustang65 = 220,
	Durango98 = 300,
	JeepKK = 305,
	Escalade = 310,
	LandRoverSC = 315,
	Fiero = 400,
	Testarossa = 405,
	SkylineR34 = 410,
	Viper12 = 430,
	C300 = 500,
	ArnageT = 505,
	TownCar = 510,
	MBS500 = 515,
	Vandura = 600,
	Syclone = 605,
	Savannah = 610,
	DRam3500 = 650
}

public enum DebugLocation {
	UseRealUserLocation,
	SimulateRequiringConsentEeaUser,
	SimulateConsentFreeNonEeaUser
}

public enum MissionDisplayTypes {
	Taxi,
	Pizza,
	Express,
	Chauffeur,
	Heavy,
	Training
}

public enum ScreenSizes {
	LD,
	MD,
	HD
}

public enum WheelPos {
	FRONT_LEFT,
	FRONT_RIGHT,
	REAR_LEFT,
	REAR_RIGHT
}
