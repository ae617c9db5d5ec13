/// <summary>
/// Row of an InfiniteExpand list, which can be opened (expanded) one at a time.
/// </summary>
public abstract class InfiniteExpandObject : InfiniteObject
{
    public virtual void ExpandObject()
    {
    }

    public virtual void UnExpandObject()
    {
    }
}
