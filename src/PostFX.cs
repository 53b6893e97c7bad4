/*
 * Pushes vignette settings into a material's shader properties. This happens at Start and on every
 * gizmo draw, so inspector edits show in the scene view. The public Update methods write one
 * property straight to the material for UI sliders, without changing the stored fields.
 */
using UnityEngine;

public class PostFX : MonoBehaviour
{
    [Header("Vignettage")]
    [SerializeField] private Material vignettage;
    [Range(.1f, 5f)] public float vignetteIntensity = 0.1f;
    [Range(.1f, 20f)] public float vignetteSharpness = 1;
    public Color vignetteColor = new Color(0, 0, 0, 1);
    public Vector2 vignetteCenter = new Vector2(.5f, .5f);

    private void Start()
    {
        InitVignette();
    }

    private void InitVignette()
    {
        vignettage.SetFloat("_Intensity", vignetteIntensity);
        vignettage.SetFloat("_Sharpness", vignetteSharpness);
        vignettage.SetColor("_Color", vignetteColor);
        vignettage.SetVector("_Center", vignetteCenter);
    }

    #region Automatisation sliders
    public void UpdateVignetteIntensity(float _intensity)
    {
        vignettage.SetFloat("_Intensity", _intensity);
    }

    public void UpdateVignetteSharpness(float _sharpness)
    {
        vignettage.SetFloat("_Sharpness", _sharpness);
    }

    public void UpdateVignetteColor(Color _color)
    {
        vignettage.SetColor("_Color", _color);
    }

    public void UpdateVignetteCenter(Vector2 _center)
    {
        vignettage.SetVector("_Center", _center);
    }
    #endregion

    /// <summary>
    /// Runs whenever the editor draws gizmos, so the material follows the inspector values even
    /// outside play mode.
    /// </summary>
    private void OnDrawGizmos()
    {
        InitVignette();
    }
}
