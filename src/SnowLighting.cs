/*
 * Each frame, sets the snow effect's "Light" value from a curve sampled at day-cycle progress,
 * GameManager timer divided by cycleTimer.
 */
using UnityEngine;
using UnityEngine.VFX;

public class SnowLighting : MonoBehaviour
{
    [SerializeField] private VisualEffect snow;
    public AnimationCurve lightingCurve;
    
    void Start()
    {

    }

    void Update()
    {
        float value = lightingCurve.Evaluate(GameManager.instance.timer / GameManager.instance.cycleTimer);
        snow.SetFloat("Light", value);
    }
}
