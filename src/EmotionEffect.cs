/*
 * Per-emotion settings read by EmotionTextAnimator: a vertical sine wave when amplitude is above
 * zero, random jitter when shakeIntensity is above zero, and a color override whose blinking
 * applies only when overrideColor is set.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GUI/Emotion Effect")]
public class EmotionEffect : ScriptableObject
{
    public DialogueEmotion emotion;

    [Header("Motion")]
    public float amplitude;      // 0 = pas d’effet
    public float frequency;

    [Header("Shake")]
    public float shakeIntensity;

    [Header("Global Scale Over Time")]
    public bool shrinkOverTime;
    public float shrinkSpeed = 0.2f;
    public float minScale = 0.5f;

    [Header("Color")]
    public bool overrideColor;
    public Color targetColor = Color.white;

    [Header("Blink")]
    public bool blinkOrNot;
    public float blinkSpeed = 2f;
}
