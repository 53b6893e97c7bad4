/// <summary>
/// Size of an animal, compared by order (a trap holds its size or smaller).
/// </summary>
public enum EntitySize { Small, Medium, Large }
