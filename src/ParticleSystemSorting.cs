using UnityEngine;
/// <summary>
/// xep layer cho Renderer va render Order
/// </summary>
[ExecuteInEditMode]
public class ParticleSystemSorting : MonoBehaviour
{
	public string SortingLayerName;
	public int SortingOrder;
	// Update is called once per frame
	void Update ()
	{
		// Runs every frame and in edit mode, so a renderer property changed elsewhere is reset to
		// the inspector values; assigning only on mismatch skips redundant writes.
		if (GetComponent<Renderer> ().sortingLayerName != SortingLayerName) {
			GetComponent<Renderer> ().sortingLayerName = SortingLayerName;
		}
		if (GetComponent<Renderer> ().sortingOrder != SortingOrder) {
			GetComponent<Renderer> ().sortingOrder = SortingOrder;
		}
	}
}
