/// <summary>
/// Holds one ranking entry; rank, defeated and isPlayer are filled in client-side by
/// LoanDauMenuController after deserialization, not by the server data.
/// </summary>
public class LoanDauPlayerInfo
{
    public int rank;
    public string player_id;
    public string name;
    public int point;
    public bool defeated;
    public bool isPlayer;

    public LoanDauPlayerInfo()
    { }
}
