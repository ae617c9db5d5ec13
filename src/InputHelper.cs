using UnityEngine;

/// <summary>
/// Input helper object of the system scene, held by SystemManager.inputHelper; the code calls
/// nothing on it.
/// </summary>
public class InputHelper : MonoBehaviour
{
}
