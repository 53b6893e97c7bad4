/*
 * Minimal HDRP custom post-process run after the built-in post-processing. Setup loads one shader
 * into a material, Render hands it the effect strength and the camera image and draws a single
 * full-screen pass into the destination, and Cleanup destroys the material. It is active only when
 * the material exists and intensity is above 0.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

[Serializable, VolumeComponentMenu("Post-processing/Custom/SimpleFX_Template")]
public sealed class SimpleFX_Template : CustomPostProcessVolumeComponent, IPostProcessComponent
{
    [Tooltip("Controls the intensity of the effect.")]
    public ClampedFloatParameter intensity = new ClampedFloatParameter(0, 0, 1f);

    Material m_Material;
    
    const string kShaderName = "Hidden/Shader/SimpleFX_Template";

    public bool IsActive() => m_Material != null && intensity.value > 0;

    // Do not forget to add this post process in the Custom Post Process Orders list (Project Settings > HDRP Default Settings).
    public override CustomPostProcessInjectionPoint injectionPoint => CustomPostProcessInjectionPoint.AfterPostProcess;

    public override void Setup()
    {
        if (Shader.Find(kShaderName) != null)
            m_Material = new Material(Shader.Find(kShaderName));
        else
            Debug.LogError($"Unable to find shader '{kShaderName}'. Post Process Volume Blur is unable to load. To fix this, please edit the 'kShaderName' constant in Blur.cs or change the name of your custom post process shader.");
    }

    public override void Render(CommandBuffer cmd, HDCamera camera, RTHandle source, RTHandle destination)
    {
        if (m_Material != null)
        {
            // The parameter clamps intensity to 0..1 before it reaches the shader.
            m_Material.SetFloat("_Intensity", intensity.value);
            m_Material.SetTexture("_MainTex", source);
            HDUtils.DrawFullScreen(cmd, m_Material, destination);
        }
    }

    public override void Cleanup()
    {
        CoreUtils.Destroy(m_Material);
    }
}
