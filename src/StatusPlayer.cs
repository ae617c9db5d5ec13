/// <summary>
/// State of a character on the battle map: Normal is free (idles, follows), Combat is held for a
/// fight.
/// </summary>
public enum StatusPlayer
{
	Normal,
	Combat
}
