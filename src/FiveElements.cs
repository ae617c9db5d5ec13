/// <summary>
/// Ngu hanh element of a character; NONE when it has no element.
/// </summary>
public enum FiveElements
{
	KIM,
	MOC,
	THUY,
	HOA,
	THO,
	NONE
}
