using UnityEngine;

/// <summary>
/// Called when a battle character dies: sender is the dead character, data its killer when known.
/// </summary>
public delegate void OnCharactorRespon(Transform sender, Transform data);
