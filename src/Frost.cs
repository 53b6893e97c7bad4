/*
 * Overlays a frost texture on the camera image as an HDRP custom post-process that runs after the
 * built-in post-processing. Setup loads one shader into a material; each Render passes the effect
 * strength, the camera image and the frost texture, then draws one full-screen pass into the
 * destination, and Cleanup destroys the material. The effect counts as active only when the shader
 * loaded and intensity is above 0.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

[Serializable, VolumeComponentMenu("Post-processing/Custom/Frost")]
public sealed class Frost : CustomPostProcessVolumeComponent, IPostProcessComponent
{
    [Tooltip("Controls the intensity of the effect.")]
    public ClampedFloatParameter intensity = new ClampedFloatParameter(0, 0, 1f);
    
    [Tooltip("Sets up the overlay texture for the frost effect.")]
    public Texture2DParameter frostTexture = new Texture2DParameter(default);

    Material m_Material;
    
    const string kShaderName = "Hidden/Shader/Frost3";

    /// <summary>
    /// HDRP skips this effect while this returns false, so intensity 0 costs no pass.
    /// </summary>
    public bool IsActive() => m_Material != null && intensity.value > 0;

    // Do not forget to add this post process in the Custom Post Process Orders list (Project Settings > HDRP Default Settings).
    public override CustomPostProcessInjectionPoint injectionPoint => CustomPostProcessInjectionPoint.AfterPostProcess;

    public override void Setup()
    {
        if (Shader.Find(kShaderName) != null)
            m_Material = new Material(Shader.Find(kShaderName));
        else
            Debug.LogError($"Unable to find shader '{kShaderName}'. Post Process Volume Frost is unable to load. To fix this, please edit the 'kShaderName' constant in Frost.cs or change the name of your custom post process shader.");
    }

    public override void Render(CommandBuffer cmd, HDCamera camera, RTHandle source, RTHandle destination)
    {
        if (m_Material != null)
        {
            m_Material.SetFloat("_Intensity", intensity.value);
            m_Material.SetTexture("_MainTex", source);
            // frostTexture starts with no texture, so until one is set on the volume null is
            // passed for _IceTex.
            m_Material.SetTexture("_IceTex", frostTexture.value);
            HDUtils.DrawFullScreen(cmd, m_Material, destination);
        }
    }

    public override void Cleanup()
    {
        CoreUtils.Destroy(m_Material);
    }
}
