/// <summary>
/// What InventoryUse does with an item: eat it, drink it, put it in the craft zone or use it.
/// </summary>
public enum ItemType { FOOD, DRINK, CRAFT, USE }
