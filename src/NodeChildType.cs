/// <summary>
/// How a Mat Do tree node links to its parent: a straight line (Single), a line from below (Bot)
/// or from above (Top); Same refreshes the node and keeps its links.
/// </summary>
public enum NodeChildType
{
	Single,
	Bot,
	Top,
	Same
}
