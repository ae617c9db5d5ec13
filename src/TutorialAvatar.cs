/// <summary>
/// Character who speaks a tutorial message; TutorialMessager shows the matching portrait.
/// </summary>
public enum TutorialAvatar
{
	ThanY,
	CaoNhan,
	CoGai,
	ThoRen
}
