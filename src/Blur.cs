/*
 * Applies a two-pass blur as an HDRP custom post-process that runs after the built-in
 * post-processing. A horizontal shader pass writes the camera image into a half-resolution
 * intermediate buffer, then a vertical pass reads that buffer and writes the destination. Setup
 * must run before Render, since it creates both materials and the buffer, and Cleanup frees all
 * three.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

[Serializable, VolumeComponentMenu("Post-processing/Custom/Blur")]
public sealed class Blur : CustomPostProcessVolumeComponent, IPostProcessComponent
{
    [Tooltip("Controls the intensity of the effect.")]
    public ClampedIntParameter intensity = new ClampedIntParameter(0, 0, 10);
    
    /// <summary>
    /// Horizontal and vertical pass materials; either stays null when its shader is not found,
    /// which keeps IsActive false and makes Render draw nothing.
    /// </summary>
    Material m_Material1;
    Material m_Material2;
    
    const string kShaderName1 = "Hidden/Shader/BlurHorizontal";
    const string kShaderName2 = "Hidden/Shader/BlurVertical";

    /// <summary>
    /// Intermediate target scaled to half the camera size on each axis, e.g. 960x540 for a
    /// 1920x1080 view, so the blur works on a quarter of the pixels.
    /// </summary>
    RTHandle blurBuffer;

    public bool IsActive() => m_Material1 != null && m_Material2 != null && intensity.value > 0;

    // Do not forget to add this post process in the Custom Post Process Orders list (Project Settings > HDRP Default Settings).
    public override CustomPostProcessInjectionPoint injectionPoint => CustomPostProcessInjectionPoint.AfterPostProcess;

    public override void Setup()
    {
        if (Shader.Find(kShaderName1) != null)
            m_Material1 = new Material(Shader.Find(kShaderName1));
        else
            Debug.LogError($"Unable to find shader '{kShaderName1}'. Post Process Volume Blur is unable to load. To fix this, please edit the 'kShaderName' constant in Blur.cs or change the name of your custom post process shader.");
        
        if (Shader.Find(kShaderName2) != null)
            m_Material2 = new Material(Shader.Find(kShaderName2));
        else
            Debug.LogError($"Unable to find shader '{kShaderName2}'. Post Process Volume Blur is unable to load. To fix this, please edit the 'kShaderName' constant in Blur.cs or change the name of your custom post process shader.");
        
        blurBuffer = RTHandles.Alloc(Vector2.one * 0.5f, TextureXR.slices, dimension: TextureXR.dimension, colorFormat: UnityEngine.Experimental.Rendering.GraphicsFormat.B10G11R11_UFloatPack32, useDynamicScale: true, name: "BlurBuffer");
    }

    public override void Render(CommandBuffer cmd, HDCamera camera, RTHandle source, RTHandle destination)
    {
        if (m_Material1 != null && m_Material2 != null)
        {
            // The shader gets intensity plus one, so the allowed 0..10 becomes 1..11; since
            // IsActive needs intensity above 0, rendered values are 2..11.
            m_Material1.SetInt("_Intensity", intensity.value+1);
            m_Material1.SetTexture("_MainTex", source);
            HDUtils.DrawFullScreen(cmd, m_Material1, blurBuffer);
            
            m_Material2.SetInt("_Intensity", intensity.value+1);
            // The vertical pass reads blurBuffer after the horizontal draw has filled it, so the
            // two one-axis blurs combine into a two-axis blur.
            m_Material2.SetTexture("_MainTex", blurBuffer);
            HDUtils.DrawFullScreen(cmd, m_Material2, destination);
        }
    }

    public override void Cleanup()
    {
        CoreUtils.Destroy(m_Material1);
        CoreUtils.Destroy(m_Material2);
        blurBuffer.Release();
    }
}
