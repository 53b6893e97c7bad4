/*
 * Variant vignette as an HDRP custom post-process after the built-in post-processing, switched by
 * a boolean toggle rather than a strength value. IsActive needs the material and the toggle on;
 * each Render then copies intensity, sharpness, center, tint and the camera image into the
 * material and draws one full-screen pass into the destination. Setup creates the material and
 * Cleanup destroys it.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

[Serializable, VolumeComponentMenu("Post-processing/Custom/Vignette2")]
public sealed class Vignette2 : CustomPostProcessVolumeComponent, IPostProcessComponent
{
    [Tooltip("Controls the toggle of the effect.")]
    public BoolParameter toggle = new BoolParameter(false);
    /// <summary>
    /// Intensity allows 0.1..5 and sharpness 0.1..20, both starting at their minimum, so neither
    /// reaches the shader as 0.
    /// </summary>
    public ClampedFloatParameter intensity = new ClampedFloatParameter(0.1f, 0.1f, 5f);
    public ClampedFloatParameter sharpness = new ClampedFloatParameter(0.1f, 0.1f, 20f);
    /// <summary>
    /// Starts at (0.5, 0.5); SetVector receives it widened to a four-component vector with zero z
    /// and w.
    /// </summary>
    public Vector2Parameter center = new Vector2Parameter(new Vector2(0.5f, 0.5f));
    public ColorParameter tint = new ColorParameter(Color.black);

    Material m_Material;
    
    const string kShaderName = "Hidden/Shader/Vignette2";

    public bool IsActive() => m_Material != null && toggle.value;

    // Do not forget to add this post process in the Custom Post Process Orders list (Project Settings > HDRP Default Settings).
    public override CustomPostProcessInjectionPoint injectionPoint => CustomPostProcessInjectionPoint.AfterPostProcess;

    public override void Setup()
    {
        if (Shader.Find(kShaderName) != null)
            m_Material = new Material(Shader.Find(kShaderName));
        else
            Debug.LogError($"Unable to find shader '{kShaderName}'. Post Process Volume Vignette2 is unable to load. To fix this, please edit the 'kShaderName' constant in Vignette2.cs or change the name of your custom post process shader.");
    }

    public override void Render(CommandBuffer cmd, HDCamera camera, RTHandle source, RTHandle destination)
    {
        if (m_Material != null)
        {
            m_Material.SetFloat("_Intensity", intensity.value);
            m_Material.SetFloat("_Sharpness", sharpness.value);
            m_Material.SetVector("_Center", center.value);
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
