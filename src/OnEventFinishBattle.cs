/// <summary>
/// A fight has ended; time is its length in milliseconds.
/// </summary>
public delegate void OnEventFinishBattle(string winner, float time);
