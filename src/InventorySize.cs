/// <summary>
/// Inventory capacity of the player. count is recomputed by UserScript.getNumberItemInventory.
/// </summary>
public class InventorySize
{
    public int size { get; set; }

    public int count { get; set; }

    /// <summary>
    /// Set by the server once the inventory cannot be expanded any more.
    /// </summary>
    public bool isMaxSize { get; set; }
}
