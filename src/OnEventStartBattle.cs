using System.Collections.Generic;

/// <summary>
/// A fight begins against the characters with these ids; name lists their names.
/// </summary>
public delegate void OnEventStartBattle(List<string> listId, string name);
