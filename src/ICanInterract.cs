/// <summary>
/// Marks an agent (the player) whose collider makes InterractableDetection zones report an interaction.
/// </summary>
public interface ICanInterract { }
