/// <summary>
/// Kind of character card on the battle map; Clone marks the extra players shown around a boss
/// or in Tong Kim.
/// </summary>
public enum TypeCharacter
{
	Normal,
	BossNormal,
	BossHk,
	Clone
}
