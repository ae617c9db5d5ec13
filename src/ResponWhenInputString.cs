/// <summary>
/// Answer of PopupInputString: the text the player typed.
/// </summary>
public delegate void ResponWhenInputString(string text);
