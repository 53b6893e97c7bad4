/// <summary>
/// Kind of zone an item of the backpack can be dropped on; Outside puts it into the world.
/// </summary>
public enum DropZoneType { Outside }
