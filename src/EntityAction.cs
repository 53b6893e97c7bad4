/// <summary>
/// What an animal is doing; the int value goes to the animator's State parameter.
/// </summary>
public enum EntityAction { Idle, Walk, Run, NbOfActionWithNone }
