/// <summary>
/// Sect of a character. The first ten follow the damage element of the sect: index 0 to 4 are
/// physical, fire, cold, poison and lightning, and index 5 to 9 repeat the same order, because
/// CharacterScript.damageType folds the index onto DamageType by subtracting 5.
/// </summary>
public enum CharacterClass
{
	ThieuLam,
	CaiBang,
	NgaMy,
	DuongMon,
	VoDang,
	ThienVuong,
	ThienNhan,
	ThuyYen,
	NguDoc,
	ConLon,
	FOLLOWER,
	None
}
