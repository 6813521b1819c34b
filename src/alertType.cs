/// <summary>
/// The only member, point, is 0 and so the default value.
/// </summary>
public enum alertType {
	point
}
