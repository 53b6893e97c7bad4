/*
 * Animates TextMeshPro glyphs with the EmotionEffect matching the current emotion. Play selects
 * the effect and starts a fade-in from zero alpha, and FadeOut starts the reverse. Every frame,
 * Update regenerates the text mesh, moves each visible glyph's four vertices by wave and shake
 * offsets, recolors them, and scales their alpha by the fade progress. Without a selected effect,
 * Update does nothing.
 */
using TMPro;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(TMP_Text))]
public class EmotionTextAnimator : MonoBehaviour
{
    public DialogueEmotion currentEmotion;
    public List<EmotionEffect> effects;

    private TMP_Text textComponent;
    private EmotionEffect activeEffect;

    private float fadeTimer;
    /// <summary>
    /// Length of the running fade in seconds; Play and FadeOut overwrite it with their fadeTime
    /// argument.
    /// </summary>
    private float fadeDuration = 0.5f;
    private bool isFadingIn;
    private bool isFadingOut;

    private void Awake()
    {
        textComponent = GetComponent<TMP_Text>();
    }

    /// <summary>
    /// Restarts the fade-in from fully transparent. If no effect asset matches the emotion, all
    /// per-frame animation stops and the text shows as it is, without a fade.
    /// </summary>
    public void Play(DialogueEmotion emotion, float fadeTime = 0.5f)
    {
        currentEmotion = emotion;
        activeEffect = effects.Find(e => e.emotion == emotion);

        if (activeEffect == null)
        {
            Debug.LogWarning("No effect found for emotion: " + emotion);
            // Update fades nothing in without an effect, so the text keeps its alpha.
            return;
        }

        textComponent.ForceMeshUpdate();
        fadeDuration = fadeTime;
        fadeTimer = 0f;
        isFadingIn = true;
        isFadingOut = false;

        // Zero alpha is written straight into the vertex colors, so the new text is hidden before
        // the first Update runs.
        ApplyInstantAlpha(0f);
    }

    private void ApplyInstantAlpha(float alpha)
    {
        TMP_TextInfo textInfo = textComponent.textInfo;
        for (int i = 0; i < textInfo.meshInfo.Length; i++)
        {
            Color32[] colors = textInfo.meshInfo[i].colors32;
            for (int j = 0; j < colors.Length; j++)
            {
                colors[j].a = (byte)(alpha * 255f);
            }
        }
        textComponent.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
    }

    private void Update()
    {
        if (activeEffect == null)
            return;

        // Regenerates the mesh from the text each frame, so offsets never accumulate: every frame
        // starts again from the unmoved glyph positions.
        textComponent.ForceMeshUpdate();
        TMP_TextInfo textInfo = textComponent.textInfo;

        float time = Time.time;
        float fadeProgress = 1f;

        if (isFadingIn)
        {
            fadeTimer += Time.deltaTime;
            // SmoothStep eases the ratio. With fadeDuration 0.3, after 0.15 s the ratio is 0.5 and
            // alpha is scaled by 0.5, reaching full alpha at 0.3 s.
            fadeProgress = Mathf.SmoothStep(0f, 1f, fadeTimer / fadeDuration);
            if (fadeTimer >= fadeDuration)
            {
                isFadingIn = false;
            }
        }
        else if (isFadingOut)
        {
            // The timer counts down from fadeDuration, so the same ratio falls from 1 toward 0.
            fadeTimer -= Time.deltaTime;
            fadeProgress = Mathf.SmoothStep(0f, 1f, fadeTimer / fadeDuration);
            if (fadeTimer <= 0f)
            {
                fadeTimer = 0f;
                isFadingOut = false;
            }
        }
        else
        {
            fadeProgress = 1f;
        }

        for (int meshIndex = 0; meshIndex < textInfo.meshInfo.Length; meshIndex++)
        {
            Vector3[] vertices = textInfo.meshInfo[meshIndex].vertices;
            Vector3[] meshVertices = textInfo.meshInfo[meshIndex].mesh.vertices;
            Color32[] colors = textInfo.meshInfo[meshIndex].colors32;

            for (int charIndex = 0; charIndex < textInfo.characterCount; charIndex++)
            {
                if (!textInfo.characterInfo[charIndex].isVisible)
                    continue;

                // A glyph belongs to the sub-mesh of its material, so only glyphs drawn by this
                // mesh are touched here.
                if (textInfo.characterInfo[charIndex].materialReferenceIndex != meshIndex)
                    continue;

                int vertexIndex = textInfo.characterInfo[charIndex].vertexIndex;

                Vector3 offset = Vector3.zero;
                Color color;
                Color32 color32;

                // --- MOUVEMENT (amplitude > 0 = bouge, sinon fixe) ---
                if (activeEffect.amplitude > 0f)
                {
                    // The phase shifts by 0.3 radians per character, so neighbouring glyphs peak
                    // at different times and the line ripples.
                    float wave = Mathf.Sin(time * activeEffect.frequency + charIndex * 0.3f) * activeEffect.amplitude;
                    offset.y += wave;
                }

                // --- SHAKE ---
                if (activeEffect.shakeIntensity > 0f)
                {
                    // A new random offset is drawn each frame and shared by the glyph's four
                    // vertices, so the glyph moves without distorting.
                    offset.x += Random.Range(-activeEffect.shakeIntensity, activeEffect.shakeIntensity);
                    offset.y += Random.Range(-activeEffect.shakeIntensity, activeEffect.shakeIntensity);
                }

                // --- APPLIQUER LE MOUVEMENT SUR LES 4 VERTICES ---
                for (int i = 0; i < 4; i++)
                {
                    meshVertices[vertexIndex + i] = vertices[vertexIndex + i] + offset;
                }

                // --- COULEUR : on part de la couleur originale du material ---
                color = textComponent.color;

                // --- OVERRIDE COULEUR (si l'émotion change la couleur) ---
                if (activeEffect.overrideColor)
                {
                    color = activeEffect.targetColor;

                    // --- CLIGNOTEMENT (optionnel, seulement si overrideColor est actif) ---
                    if (activeEffect.blinkOrNot)
                    {
                        // Remaps the sine from -1..1 to 0..1. Multiplying a Color scales all four
                        // channels, alpha included, so the text pulses with a period of
                        // 2π/blinkSpeed, about 3.1 s at the default 2.
                        float blinkValue = Mathf.Sin(time * activeEffect.blinkSpeed) * 0.5f + 0.5f;
                        color = color * blinkValue;
                    }
                }

                // The fade scales the final alpha, so a glyph that is also blinking is dimmed by
                // both factors.
                color.a *= fadeProgress;
                color32 = color;

                for (int i = 0; i < 4; i++)
                {
                    colors[vertexIndex + i] = color32;
                }
            }

            textInfo.meshInfo[meshIndex].mesh.vertices = meshVertices;
            textComponent.UpdateGeometry(textInfo.meshInfo[meshIndex].mesh, meshIndex);
            textComponent.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
        }
    }

    public void FadeOut(float fadeTime = 0.5f)
    {
        fadeDuration = fadeTime;
        // Starting the timer at the full duration makes Update count down from full alpha.
        fadeTimer = fadeDuration;
        isFadingOut = true;
        isFadingIn = false;
    }
}
