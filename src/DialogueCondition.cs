/// <summary>
/// Situation that queues a thought line of a ConditionalDialogue.
/// </summary>
public enum DialogueCondition { Thirsty, Hungry, FoundItem, Cold, InventoryFull, OutOfBreath, HasSnowshoes, Hunter, NoArrows, FailedCraft, SuccessfulCraft, Fishing, FailedFishing, ReapairedItem }
