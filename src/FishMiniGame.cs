/*
 * Runs the reeling minigame on UI found under the Canvas. StartMinigame resets the run and starts
 * the fishing audio. While tension stays strictly between 0 and 100 and progress is below 1,
 * Update rolls random fish pulls, lets tension ease off, and raises both tension and progress
 * while Attack is held. When the loop ends, a success or failure thought is queued, FishingPond is
 * told, and the component disables itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class FishMiniGame : MonoBehaviour
{
    DialogueQueue dialogueQueue;
    public ConditionalDialogue thoughtsDialogue;

    /// <summary>
    /// Goes from 0 to 1; holding the click for 10 seconds fills it.
    /// </summary>
    private float fishingProgress = 0f;

    //Tension ligne (meter)
    private float lineTension = 50f;     // 0 à 100
    public float tensionRelease = 1.0f;  // baisse naturelle / s

    // Poisson
    [SerializeField] private float fishStrenght = 0.5f;
    private bool isFishPulling = false;
    private float fishPullingTimer = 0.0f;
    private float fishPullingCooldown = 0.0f;
    private float fishPullingRollCooldown = 0.0f;
    [SerializeField] private float fishPullingChance = 0.3f;

    private InputAction leftClic;

    public Image tensionMeter;
    public Transform fish;
    private Vector2 fishBasePos;

    //Vfx
    [SerializeField] private FishingPond fishingPond;
    [SerializeField] private ParticleSystem waterParticle;

    //Joueur
    [SerializeField] private float playerStrenght = 1.0f;
    public Transform target;

    public float maxShake = 10f; // amplitude max du shake en pixels

    private Vector2 originalPos;

    void Start()
    {
        Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();

        target = canvas.transform.Find("FishingUI");
        tensionMeter = target.Find("tensionMeter").GetComponent<Image>();
        fish = target.Find("fish");

        if (target == null)
        {
            Debug.LogError("fishing UI not found");
        }

        leftClic = InputSystem.actions.FindAction("Attack");
        // Saved so UpdateShake can return the panel to this point.
        originalPos = target.transform.position;
        dialogueQueue = FindFirstObjectByType<DialogueQueue>();
        fishBasePos = fish.position;
    }

    void Update()
    {
        if (lineTension > 0 && lineTension < 100 && fishingProgress < 1.0f)
        {
            // Poisson tire ou pas
            if (Random.value < fishPullingChance && !isFishPulling && fishPullingCooldown <= 0f && fishPullingRollCooldown <= 0f)
            {
                // Nouveau tirage déclenchant la traction
                isFishPulling = true;
                // The integer overload gives a pull of 1 to 4 whole seconds.
                fishPullingTimer = Random.Range(1, 5);
            }
            else
            {
                // Cooldown avant de re-tenter une traction (anti spam)
                if (fishPullingRollCooldown >= 0f)
                {
                    fishPullingRollCooldown -= Time.deltaTime;
                }
                else
                {
                    fishPullingRollCooldown = 0.5f;
                }
                if (fishPullingCooldown > 0f)
                {
                    fishPullingCooldown -= Time.deltaTime;
                }
            }

            if (isFishPulling)
            {
                // Monter la tension
                lineTension += fishStrenght * Time.deltaTime;
                fishPullingTimer -= Time.deltaTime;
                if (fishPullingTimer <= 0f)
                {
                    isFishPulling = false;
                    fishPullingCooldown = 3.0f; // 3 sec avant prochaine possibilité de tirer
                }
            }
            else
            {
                // Baisse naturelle de tension si le poisson ne tire pas
                lineTension -= tensionRelease * Time.deltaTime;
            }

            if (leftClic.IsPressed())
            {
                lineTension += playerStrenght * Time.deltaTime;
                // Progression du jeu (avance tant que le clic est maintenu)
                fishingProgress += Time.deltaTime / 10.0f; // on avance la barre
            }

            // Calcul du fillAmount inversé (1 = start, 0 = arrivé)
            tensionMeter.fillAmount = -fishingProgress + 1.0f;

            // Works out to the base y plus 3.21 × bar height × progress: a 100-pixel bar at
            // progress 0.5 lifts the fish 160.5 pixels.
            Vector2 fishPos = new Vector2(fishBasePos.x, fishBasePos.y + (tensionMeter.rectTransform.rect.height * 3.21f) - (tensionMeter.rectTransform.rect.height * tensionMeter.fillAmount) * 3.21f);

            fish.position = fishPos;

            // Couleur selon la tension
            if (lineTension > 50)
                tensionMeter.color = new Color(1.0f, 1.0f - (lineTension - 50) / 50, 1.0f - (lineTension - 50) / 50);


            UpdateShake(lineTension);

            // Skips the end-of-round handling while the round is running.
            return;
        }
        else if (fishingProgress >= 1.0f)
        {
            Debug.Log("fish caught!");
            dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.Fishing, 1);
            InventaireBag.instance.AddItemToInventory(ItemDatabase.Instance.Get("fish"));
            waterParticle.Play();
            AudioManager.Instance.SetGlobalDiscreteParameter("FishingSuccess", 1);
            // Poisson capturé !
        }   
        else
        {
            dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.FailedFishing, 1);
        }

        fishingPond.MiniGameFinished();
        // Stops Update so the end handling runs only once.
        enabled = false;
    }

    /// <summary>
    /// InverseLerp clamps to 0..1, so tension 85 gives 0.5 and a shake of ±5 pixels with maxShake
    /// at 10.
    /// </summary>
    void UpdateShake(float lineTension)
    {
        // Shake doit commencer à 70 et monter réellement seulement à 100
        float shakeIntensity = Mathf.InverseLerp(70f, 100f, lineTension);

        if (shakeIntensity > 0f)
        {
            float currentShake = maxShake * shakeIntensity;

            Vector2 randomOffset = new Vector2(
                Random.Range(-currentShake, currentShake),
                Random.Range(-currentShake, currentShake)
            );

            target.transform.position = originalPos + randomOffset;
        }
        else
        {
            target.transform.position = originalPos;
        }
    }

    /// <summary>
    /// Resets every value the round uses, so each session starts at tension 50 with no progress.
    /// FishingSuccess goes to 0 here and to 1 on a catch.
    /// </summary>
    public void StartMinigame()
    {
        fishingProgress = 0.0f;
        lineTension = 50;
        isFishPulling = false;
        fishPullingTimer = 0f;
        fishPullingCooldown = 0f;
        fishPullingRollCooldown = 0f;
        tensionMeter.color = Color.white;
        AudioManager.Instance.CreateEventInstance(AudioManager.Instance.GetSoundReference("FishingEvents", AudioData.Type.EVENT_INSTANCE, "FishingEvent"));
        AudioManager.Instance.SetGlobalDiscreteParameter("FishingSuccess", 0);
        AudioManager.Instance.PlayInstance("FishingEvent", AudioManager.PrimarySFX);
    }
}
