/// <summary>
/// How an ailment behaves when the same skill applies it again: ResetTime renews the duration of
/// the stacks already present.
/// </summary>
public enum AilmentStackModeEnum
{
	ResetTime
}
