/*
 * Drives the player's survival feedback each frame from GameManager's hunger, thirst and cold
 * points. Start finds the day and night post-processing profiles under volumeParent. It makes sure
 * each has Blur and Frost overrides, and creates the "Hungry" sound instance. It stops early if a
 * required reference is missing. Update then plays or stops the hunger sound, sets blur from
 * thirst, eases frost toward a cold-based target, and shows or hides the breath object. OnDestroy
 * sets the intensities back to zero.
 */
using FMOD.Studio;
using UnityEngine;
using UnityEngine.Rendering;

public class PlayerEffectManager : MonoBehaviour
{
    /// <summary>
    /// Each effect stays off while its stat is above its threshold and grows as the stat falls
    /// below it.
    /// </summary>
    [Header("Effect Thresholds")]
    [Range(0, 100), Tooltip("The threshold at which the hunger effects will start to apply to the player.")]
    [SerializeField] private float hungerEffectThreshold = 30;
    [Range(0, 100), Tooltip("The threshold at which the thirst effects will start to apply to the player.")]
    [SerializeField] private float thirstEffectThreshold = 30;
    [Range(0, 100), Tooltip("The threshold at which the cold effects will start to apply to the player.")]
    [SerializeField] private float coldEffectThreshold = 30;

    [Header("Effect Serializable")]
    [SerializeField] private GameObject volumeParent;
    /// <summary>
    /// Stays null unless Start gets through every check, so Update treats null as "not initialised"
    /// and does nothing.
    /// </summary>
    private System.Collections.Generic.List<Volume> volumes = null;
    private Blur blurFXDay = null;
    private Frost frostFXDay = null;
    private Blur blurFXNight = null;
    private Frost frostFXNight = null;

    [SerializeField] private GameObject breathObject;

    /// <summary>
    /// Time, divided by three, spent easing frost toward a new target. It resets to zero once the
    /// frost value matches the target.
    /// </summary>
    private float coldTimer = 0f;

    #region Initialisation Methods
    private void Start()
    {
        if (GameManager.instance == null)
        {
            Debug.LogWarning("Player effects not initialized | GameManager.instance == null");
            return;
        }
        if (volumeParent == null)
        {
            Debug.LogWarning("Player effects not initialized | volumeParent == null");
            return;
        }
        if(Camera.main == null)
        {
            Debug.LogWarning("Player camera not found | Camera.main == null");
            return;
        }
        if(breathObject == null)
        {
            Debug.LogWarning("Breath transform not found | breathTransform == null");
            return;
        }

        // The first Volume child found is used as day and the second as night, so volumeParent
        // needs at least two Volume children in that hierarchy order.
        volumes = new System.Collections.Generic.List<Volume>(volumeParent.GetComponentsInChildren<Volume>());
        var profileDay = volumes[0].sharedProfile;
        var profileNight = volumes[1].sharedProfile;

        // Si l'effet n'existe pas on le créé et on le récupère dans tous les cas
        if (!profileDay.TryGet(out blurFXDay))
        {
            blurFXDay = profileDay.Add<Blur>(false);
        }
        if (!profileDay.TryGet(out frostFXDay))
        {
            frostFXDay = profileDay.Add<Frost>(false);
        }
        // Without the override flag, the profile would ignore the intensity values that Update
        // writes.
        blurFXDay.intensity.overrideState = true;
        frostFXDay.intensity.overrideState = true;

        if (!profileNight.TryGet(out blurFXNight))
        {
            blurFXNight = profileNight.Add<Blur>(false);
        }
        if (!profileNight.TryGet(out frostFXNight))
        {
            frostFXNight = profileNight.Add<Frost>(false);
        }
        blurFXNight.intensity.overrideState = true;
        frostFXNight.intensity.overrideState = true;

        // The instance is created once here, and ToggleHungerEffect then plays and stops it by its
        // name.
        AudioManager.Instance.CreateEventInstance(AudioManager.Instance.GetSoundReference("Player", AudioData.Type.EVENT_INSTANCE, "Hungry"));
    }
    #endregion

    #region Update
    private void Update()
    {
        if (GameManager.instance == null)
        {
            return;
        }
        // Start left the effects unset when it returned early.
        if (volumeParent == null || volumes == null)
        {
            return;
        }

        ToggleHungerEffect();
        ToggleThirstEffect();
        ToggleColdEffect();
        ApplyBreath();
    }

    private void UpdatePlayerEffect(string _request, float _value)
    {
        if (GameManager.instance == null)
        {
            return;
        }

        switch (_request)
        {
            case "Hunger":
                break;
            case "Thirst":
                break;
            case "Cold":
                break;
            default:
                Debug.LogError("Invalid player effect request: " + _request);
                return;
        }
    }

    private void ToggleHungerEffect()
    {
        if (GameManager.instance == null)
        {
            return;
        }
        // The sound plays while HungerPoints is at or below the threshold. Above it, the sound
        // stops with a fade out.
        if(GameManager.instance.HungerPoints > hungerEffectThreshold)
        {
            AudioManager.Instance.StopEvent("Hungry", STOP_MODE.ALLOWFADEOUT);
            return;
        }

        AudioManager.Instance.PlayInstance("Hungry", AudioManager.PrimarySFX);
    }

    private void ToggleThirstEffect()
    {
        // Maps thirst to a blur level from 0 to 10, floored. With threshold 30 and thirst 12: (18
        // × 10) / 30 = 6. Thirst at or above 30 gives 0, and thirst 0 gives 10.
        float intensity = Mathf.Clamp(((thirstEffectThreshold - GameManager.instance.ThirstPoints) * 10) / thirstEffectThreshold, 0, 10);
        blurFXDay.intensity.value = Mathf.FloorToInt(intensity);
        blurFXNight.intensity.value = Mathf.FloorToInt(intensity);
    }

    private void ToggleColdEffect()
    {
        // Target frost from 0 to 1. With threshold 30 and cold 15, (30 − 15) / 30 = 0.5.
        float intensity = Mathf.Clamp01((coldEffectThreshold - GameManager.instance.ColdPoints) / coldEffectThreshold);
        if(intensity != frostFXDay.intensity.value)
        {
            // The lerp factor grows by deltaTime/3 each frame. This speeds the move toward the
            // target, and once coldTimer reaches 1 (about three seconds) Lerp returns the target
            // exactly, so the else branch resets the timer.
            coldTimer += Time.deltaTime /3;
            intensity = Mathf.Lerp(frostFXDay.intensity.value, intensity, coldTimer);
            frostFXDay.intensity.value = intensity;
            frostFXNight.intensity.value = intensity;
        }
        else
        {
            coldTimer = 0;
        }
    }

    private void ApplyBreath()
    {
        if (breathObject == null || InventaireBag.instance == null)
        {
            return;
        }

        // Breath is only shown during play with the inventory closed.
        if(InventaireBag.instance.isInventoryOpen || GameManager.GameState != GameManager.GAME_STATE.PLAY)
        {
            breathObject.gameObject.SetActive(false);
        }
        else
        {
            breathObject.gameObject.SetActive(true);
        }
    }
    #endregion
    /// <summary>
    /// The intensities were written into the profiles obtained through sharedProfile, so they are
    /// zeroed here and the effects do not stay on the profiles after this object is gone.
    /// </summary>
    private void OnDestroy()
    {
        if (blurFXDay != null)
            blurFXDay.intensity.value = 0;

        if (frostFXDay != null)
            frostFXDay.intensity.value = 0;

        if (blurFXNight != null)
            blurFXNight.intensity.value = 0;

        if (frostFXNight != null)
            frostFXNight.intensity.value = 0;
    }
}
