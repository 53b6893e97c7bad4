/// <summary>
/// Story beats; None means unset. The name is shown as the title of the beat's page in the story book.
/// </summary>
public enum StoryEvent { None, PlaneCrash, FoundRadio, Mission, BloodOnFloor, Animals, Stats, Chalet, InChalet, PickUpRadio, ReaparedRadio, RepairedAntenna, PickUpAntenna }
