/*
 * Darkens or tints the screen edges as an HDRP custom post-process after the built-in
 * post-processing. Unlike the intensity-driven effects, it is switched by a boolean toggle:
 * IsActive needs the material and the toggle on, while radius, softness, darkness and tint only
 * shape the result. Each Render copies those four values and the camera image into the material
 * and draws one full-screen pass into the destination.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

[Serializable, VolumeComponentMenu("Post-processing/Custom/Vignette")]
public sealed class Vignette : CustomPostProcessVolumeComponent, IPostProcessComponent
{
    [Tooltip("Controls the toggle of the effect.")]
    public BoolParameter toggle = new BoolParameter(false);
    /// <summary>
    /// Clamped to 0..1; softness allows 0..10 and starts at 1, while darkness starts at 0.
    /// </summary>
    public ClampedFloatParameter radius = new ClampedFloatParameter(0, 0, 1f);
    public ClampedFloatParameter softness = new ClampedFloatParameter(1, 0, 10f);
    public ClampedFloatParameter darkness = new ClampedFloatParameter(0, 0, 1f);
    public ColorParameter tint = new ColorParameter(Color.black);

    Material m_Material;
    
    const string kShaderName = "Hidden/Shader/Vignette";

    /// <summary>
    /// With the toggle on but darkness 0, the full-screen pass still runs every frame.
    /// </summary>
    public bool IsActive() => m_Material != null && toggle.value;

    // Do not forget to add this post process in the Custom Post Process Orders list (Project Settings > HDRP Default Settings).
    public override CustomPostProcessInjectionPoint injectionPoint => CustomPostProcessInjectionPoint.AfterPostProcess;

    public override void Setup()
    {
        if (Shader.Find(kShaderName) != null)
            m_Material = new Material(Shader.Find(kShaderName));
        else
            Debug.LogError($"Unable to find shader '{kShaderName}'. Post Process Volume Vignette is unable to load. To fix this, please edit the 'kShaderName' constant in Vignette.cs or change the name of your custom post process shader.");
    }

    public override void Render(CommandBuffer cmd, HDCamera camera, RTHandle source, RTHandle destination)
    {
        if (m_Material != null)
        {
            m_Material.SetFloat("_Radius", radius.value);
            m_Material.SetFloat("_Softness", softness.value);
            m_Material.SetFloat("_Darkness", darkness.value);
            m_Material.SetColor("_Tint", tint.value);
            m_Material.SetTexture("_MainTex", source);
            HDUtils.DrawFullScreen(cmd, m_Material, destination);
        }
    }

    public override void Cleanup()
    {
        CoreUtils.Destroy(m_Material);
    }
}
