/// <summary>
/// Mood of a dialogue line; EmotionTextAnimator picks the EmotionEffect with the same value.
/// </summary>
public enum DialogueEmotion { Neutral, Happy, Afraid }
