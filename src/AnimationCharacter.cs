/// <summary>
/// Animation state of a battle character. 0 is no state: VL_CharacterSection has no frames at or
/// below it, and VLCharacterController sets it when a dead character has faded out. Idle to Dying
/// follow the order of the pose lists.
/// </summary>
public enum AnimationCharacter
{
	None = 0,
	Idle = 1,
	Running = 2,
	Attack = 3,
	Skill = 4,
	Hurt = 5,
	Dying = 6
}
