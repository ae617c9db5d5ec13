/// <summary>
/// State of the Phong Lang Do session: waiting for the next opening, open to join, in battle, or
/// left (None) when its battle ends.
/// </summary>
public enum PldStatus
{
	None,
	Waiting,
	Ready,
	Fighting
}
