/// <summary>
/// RecyclingCenter is 0, so it is the default value.
/// </summary>
public enum buildingT {
	RecyclingCenter,
	Metrosense,
	Taifun,
	WasteStation
}
