/// <summary>
/// Change of silver in a server answer. The JSON keys are change and remain; the code reads them
/// mostly as Change and Remain, which are the same values. A negative Remain means the answer
/// carries only the delta.
/// </summary>
public class SilverChange
{
    public long change { get; set; }

    public long remain { get; set; }

    public long Change
    {
        get { return change; }
        set { change = value; }
    }

    public long Remain
    {
        get { return remain; }
        set { remain = value; }
    }

    /// <summary>
    /// Applies this change to the logged-in player's silver and refreshes the HUD.
    /// </summary>
    public void LoadSilverRemain()
    {
        GameManager.playerUser.SetSilverChange(this);
    }
}
