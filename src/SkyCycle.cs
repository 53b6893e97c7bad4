/*
 * Drives a day/night cycle every frame by rotating this object, setting the intensity of the sun
 * and moon lights, and weighting the day and night volumes. Day and night boundaries come from
 * GameManager timers when an instance exists, and from inspector values otherwise. SetTimers turns
 * normalized cycle time into normTimeFromDay, where day spans 0 to 0.5 and night spans 0.5 to 1.
 * Every other setter evaluates its curve on that value, so SetTimers runs first in Update.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class SkyCycle : MonoBehaviour
{
    public Vector3 rotationAxis = new Vector3(1, 0, 0);

    public Light sun, moon;
    public Volume dayVolume, nightVolume;
    public AnimationCurve dayCurve, nightCurve, sunIntensity, moonIntensity;

    [SerializeField, Range(0, 24)]
    private float timeOfDay;

    [SerializeField, ReadOnly]
    private float normTime = 0;

    [SerializeField, ReadOnly]
    private float normTimeFromDay = 0;

    [SerializeField, Range(0,1)]
    private float normDayStart = 0.25f;
    [SerializeField, Range(0, 1)]
    private float normNightStart = 0.75f;
    [SerializeField, ReadOnly]
    private float normDayDuration = 0.5f;
    [SerializeField, ReadOnly]
    private float normNightDuration = 0.5f;

    private Vector3 rota = new Vector3(0, 0, 0);

    private void Start()
    {
        InitDayNightTimers();
    }

    public void InitDayNightTimers()
    {
        if(GameManager.instance != null)
        {
            // Day starts half a night into the cycle, which centres the night on the cycle wrap;
            // for example, nightTimer 120 and cycleTimer 600 give 60 / 600 = 0.1.
            normDayStart = ((GameManager.instance.nightTimer / 2f) / GameManager.instance.cycleTimer);
            // With dayTimer 480 in that example, night starts at 0.1 + 0.8 = 0.9.
            normNightStart = normDayStart + (GameManager.instance.dayTimer / GameManager.instance.cycleTimer);
        }

        normDayDuration = CalculeGap(normDayStart, normNightStart, 1);
        normNightDuration = 1 - normDayDuration;
    }

    public void Update()
    {
        SetTimers();

        SetRotation();
        SetSunIntensity();
        SetMoonIntensity();

        SetVolumes();
        SetShadow();
    }

    public void SetTimers()
    {
        normTimeFromDay = normTime;

        // Times that fall exactly on a boundary count as night.
        if (normTime > normDayStart && normTime < normNightStart) //day
        {
            normTimeFromDay = ((normTime - normDayStart) / normDayDuration); //normalize time to evaluate day
            // With the defaults, normTime 0.5 gives (0.25 / 0.5) * 0.5 = 0.25.
            normTimeFromDay *= 0.5f;
        }
        else//night
        {
            float distanceDayStart = normNightStart - normDayStart;
            if (normTime < normDayStart)
            {
                // Times before dawn wrap past 1, so every night time is measured from the day
                // start.
                normTimeFromDay = 1 - (normDayStart - normTime);
            }
            else
            {
                normTimeFromDay = (normTime - normDayStart);
            }
            // Subtracting the day length puts nightfall at 0. With the defaults, normTime 0.1
            // gives 0.85, then (0.85 - 0.5) / 0.5 = 0.7, and finally 0.85.
            normTimeFromDay = (normTimeFromDay - distanceDayStart) / normNightDuration;
            normTimeFromDay = ((normTimeFromDay * 0.5f) + 0.5f);
            
        }

        if (GameManager.instance != null)
        {
            // normTime is refreshed after the mapping above, so the mapping uses last frame's
            // value.
            normTime = GameManager.instance.timer / GameManager.instance.cycleTimer;
            timeOfDay = normTime * 24;
        }
    }

    private void SetRotation()
    {
        Vector3 normalRotationAxis = rotationAxis.normalized;

        // Each Euler component makes one full turn per cycle, scaled by the normalized axis; axis
        // (1,0,0) at 0.25 gives 90 degrees about X.
        rota = new Vector3(normTimeFromDay * 360 * normalRotationAxis.x, normTimeFromDay * 360 * normalRotationAxis.y, normTimeFromDay * 360 * normalRotationAxis.z);

        transform.rotation = Quaternion.Euler(rota);
    }

    private void SetVolumes()
    {
        if (dayVolume == null || nightVolume == null)
            return;

        dayVolume.weight = dayCurve.Evaluate(normTimeFromDay);
        nightVolume.weight = nightCurve.Evaluate(normTimeFromDay);
    }

    private void SetShadow()
    {
        // At a weight of exactly 0.5 neither light casts shadows. Without a day volume the shadows
        // stay as they are, as SetVolumes leaves the weights.
        if (dayVolume == null)
            return;

        sun.shadows = dayVolume.weight > 0.5f ? LightShadows.Soft : LightShadows.None;
        moon.shadows = dayVolume.weight < 0.5f ? LightShadows.Soft : LightShadows.None;
    }

    private void SetSunIntensity()
    {
        sun.intensity = sunIntensity.Evaluate(normTimeFromDay);
    }

    private void SetMoonIntensity()
    {
        moon.intensity = moonIntensity.Evaluate(normTimeFromDay);
    }

    /// <summary>
    /// Returns the forward distance from t0 to t1 on a loop of length max; equal inputs give max.
    /// </summary>
    private static float CalculeGap(float t0, float t1, float max)
    {
        if(t0 < t1)
        {
            return t1 - t0;
        }
        else
        {
            // The gap wraps past max; for example, 0.9 to 0.1 gives 1 - 0.9 + 0.1 = 0.2.
            return max - t0 + t1;
        }
    }
}
