/// <summary>
/// Gender of a character, or of the characters an item fits (None fits both).
/// </summary>
public enum Gender
{
	None,
	Male,
	Female
}
