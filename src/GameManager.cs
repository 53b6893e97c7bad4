/*
 * Singleton that runs the day/night clock, the cold, hunger and thirst meters, the cheat toggles
 * and the shared display settings. Awake sets the instance and the cycle length, and Start sets
 * the clock to 10:00 and looks up the cheat input actions. Each Update advances the timers, decays
 * or restores the meters, fills the UI bars and polls cheats. Other classes change the meters
 * through Heal, Drink and Cold, and Serialize/Deserialize copy the state into and out of a
 * GlobalSave.
 */
using UnityEngine;
using System;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour, ISerializable
{
    public enum GAME_STATE
    {
        CINEMATIC,
        PLAY,
        PAUSE
    };

    //CHANGE INGAME TIME
    [Header("Hour")]
    public float dayTimer = 500;
    public float nightTimer = 180;
    public float cycleTimer;
    /// <summary>
    /// Static, so the state is shared by every GameManager and survives reloading this object;
    /// setting it through GameState also changes Time.timeScale.
    /// </summary>
    private static GAME_STATE gameState = GAME_STATE.PLAY;

    public float timer;
    public int displayHours;
    public int displayMinutes;


    [SerializeField] private float coldPoints = 100f;
    [SerializeField] private float hungerPoints = 100f;
    [SerializeField] private float thirstPoints = 100f;
    [SerializeField] public float healthPoints = 100f;
    public float sleepTime = 10;

    // Player settings
    [HeaderAttribute("Data Player")]
    public float timerFood;
    public float timerThirst;
    public float timerCold;

    public int difficulty = 2;

    [HeaderAttribute("Interface UI")]
    public GameObject interfaceUI; // Référence au parent des sliders (Death et Cold sliders)
    public bool inChalet;
    public bool closeToPlane;
    public bool canFishing;
    public bool hasSnowshoes;

    public Image hungerBar;
    public Image thirstBar;
    public Image coldBar;


    // 参数 : mouseSensitivity
    // Careful with this settings
    [Range(0.01f, 1f)]
    private static float mouseSensitivity = 0.17f;

    // 参数 : textColor
    private static Color textColor = Color.white;


    // 参数 : textSize
    [Range(25f, 45f)]
    private static float textSize = 25f;

    // Cheat settings
    [HeaderAttribute("Cheats")]
    public bool cheatMode = false;
    public bool godMode = false;
    public bool superSpeed = false;

    public bool spawn = false;
    public bool spawn1 = false;
    public bool spawn2 = false;
    public bool spawn3 = false;
    public bool spawn4 = false;
    public bool ultraBow = false;

    private InputAction toggleCheatAction;
    private InputAction godModeAction;
    private InputAction superSpeedAction;
    private InputAction spawnAction;
    private InputAction spawn1Action;
    private InputAction spawn2Action;
    private InputAction spawn3Action;
    private InputAction spawn4Action;

    // Events
    public event Action<bool> onMouseToggle;
    public event Action<string> onBowEvent;
    [SerializeField] public GameObject cursorBow;

    // Getters formate
    public float ColdPoints
    {
        get { return coldPoints; }
        // The three meter setters clamp to 0..100, so Heal, Drink, Cold, the decay steps and
        // Deserialize cannot push a meter out of range.
        set { coldPoints = Mathf.Clamp(value, 0f, 100f); }
    }
    public float HungerPoints
    {
        get { return hungerPoints; }
        set { hungerPoints = Mathf.Clamp(value, 0f, 100f); }
    }
    public float ThirstPoints
    {
        get { return thirstPoints; }
        set { thirstPoints = Mathf.Clamp(value, 0f, 100f); }
    }
    public float normalizedTime
    {
        get
        {
            // Fraction of the cycle that has passed, in 0..1; with the default 500 + 180 = 680 s
            // cycle, a timer of 340 gives 0.5, which is 12:00.
            return timer / cycleTimer;
        }
    }

    public static GameManager instance { get; private set; }
    public static GAME_STATE GameState
    {
        get { return gameState; }
        set
        {
            gameState = value;
            // Only PLAY runs at normal speed; CINEMATIC and PAUSE both freeze time-based updates
            // by setting timeScale to 0.
            Time.timeScale = gameState == GAME_STATE.PLAY ? 1 : 0;
        }
    }

    [Range(0.01f, 1f)]
    public static float MouseSensitivity
    {
        get { return mouseSensitivity; }
        set { mouseSensitivity = value; }
    }
    public static Color TextColor
    {
        get { return textColor; }
        set { textColor = value; }
    }
    [Range(25f, 45f)]
    public static float TextSize
    {
        get { return textSize; }
        set { textSize = value; }
    }

    void Awake()
    {
        instance = this;
        // PlayerPrefs.GetInt returns 0 when the "Difficulty" key was never stored, which replaces
        // the default of 2 set in the field.
        difficulty = PlayerPrefs.GetInt("Difficulty");
        // Computed in Awake, after the Inspector values are applied, so edited day and night
        // lengths are used; changing them later does not update cycleTimer.
        cycleTimer = dayTimer + nightTimer;
    }
    void Start()
    {
        //Set starter time at 10a.m
        float hour = 10f;
        // Converts an hour into cycle seconds: 10 / 24 × 680 ≈ 283.3 s into the cycle.
        timer = (hour / 24f) * cycleTimer;

        // Initialize cheat input actions
        toggleCheatAction = InputSystem.actions.FindAction("ToggleCheat");
        godModeAction = InputSystem.actions.FindAction("GodMode");
        superSpeedAction = InputSystem.actions.FindAction("SuperSpeed");
        spawnAction = InputSystem.actions.FindAction("Spawn");
        spawn1Action = InputSystem.actions.FindAction("Spawn1");
        spawn2Action = InputSystem.actions.FindAction("Spawn2");
        spawn3Action = InputSystem.actions.FindAction("Spawn3");
        spawn4Action = InputSystem.actions.FindAction("Spawn4");
    }

    void Update()
    {
        //Times elapse game
        timerFood += Time.deltaTime;
        timerThirst += Time.deltaTime;
        timerCold += Time.deltaTime;

        //CHANGE INGAME TIME

        timer += Time.deltaTime;
        // Wraps to the start of a new day. The overshoot is dropped, so with timer 679.9 and a 0.2
        // s frame the clock restarts at 0, not 0.1.
        if (timer >= cycleTimer)
        {
            timer = 0;
        }
        // Handles a negative timer, which can come from a save or a direct assignment: -5 becomes
        // 680 - 5 = 675.
        if (timer < 0f)
        {
            timer = cycleTimer + timer;
        }

        // Cycle seconds to clock time: timer 283.3 gives 10.0 hours, so 10:00; timer 300 gives
        // 10.59 hours, so 10:35.
        float hours = (timer / cycleTimer) * 24;
        displayHours = Mathf.FloorToInt(hours);
        displayMinutes = Mathf.FloorToInt((hours - displayHours) * 60);


        // Outside any warmth source (hot torch, chalet or plane), cold drops 2 points every 10 s,
        // so 100 reaches 0 in 500 s.
        if (!UseItems.instance.hotTorch && !inChalet && !closeToPlane)
        {
            if (timerCold >= 10f)
            {
                ColdPoints -= 2;
                timerCold = 0;
            }
        }
        else
        {
            // Near warmth, Cold(1) adds one point and resets timerCold each second. Leaving warmth
            // then starts the 10 s countdown from under 1 s.
            if (timerCold >= 1f)
                Cold(1); // Partie importante pour modifié le temps que l'on met a ce réchauffé ou se refroidir
        }
        if (coldBar != null)
            coldBar.fillAmount = ColdPoints / 100f;

        // Hunger drops 1 point every 10 s, about 1000 s from full to empty; at 0 the timer keeps
        // growing until Heal resets it.
        if (timerFood >= 10f && HungerPoints > 0f)
        {
            HungerPoints -= 1;
            timerFood = 0;
        }
        if (hungerBar != null)
            hungerBar.fillAmount = HungerPoints / 100f;

        // Thirst drains faster than hunger: 1 point every 8 s, so 800 s from 100 to 0.
        if (timerThirst >= 8f && ThirstPoints > 0f)
        {
            ThirstPoints -= 1;
            timerThirst = 0;
        }
        if (thirstBar != null)
            thirstBar.fillAmount = ThirstPoints / 100f;

        Cheats();
        if(GameState == GAME_STATE.CINEMATIC)
        {
            // Runs every frame during a cinematic, so the interface is hidden even when something
            // reopens it.
            CloseInterface();
        }
    }

    public void SetTimeToHour(float hour)
    {
        // Same conversion as in Start; for example SetTimeToHour(6) sets the timer to 6 / 24 × 680
        // = 170 s.
        timer = (hour / 24f) * cycleTimer;
    }

    public void Heal(float amount)
    {
        // The amount can be negative; the setter still clamps the result to 0..100. Resetting
        // timerFood postpones the next hunger drop by a full 10 s.
        HungerPoints = HungerPoints + amount;
        timerFood = 0;
    }

    public void Drink(float amount)
    {
        ThirstPoints = ThirstPoints + amount;
        timerThirst = 0;
    }

    public void Cold(float amount)
    {
        ColdPoints = ColdPoints + amount;
        timerCold = 0;
    }

    public void TogglePlayerMouse(bool isUnlocked)
    {
        onMouseToggle?.Invoke(isUnlocked);
    }
    public void BowEvent(string eventType)
    {
        onBowEvent?.Invoke(eventType);
    }

    void Cheats()
    {
        // The toggle action is checked on every frame, but the other cheat inputs are read only
        // while cheatMode is on.
        if (toggleCheatAction.WasPressedThisFrame())
        {
            cheatMode = !cheatMode;
            Debug.Log("Cheat mode: " + (cheatMode ? "Enabled" : "Disabled"));
        }

        if (cheatMode)
        {
            if (superSpeedAction.WasPressedThisFrame())
            {
                superSpeed = !superSpeed;
                Debug.Log("Super speed: " + (superSpeed ? "Enabled" : "Disabled"));
            }
            // The spawn flags are set to true here and are never cleared inside this class.
            if (spawnAction.WasPressedThisFrame())
            {
                spawn = true;
            }
            if (spawn1Action.WasPressedThisFrame())
            {
                spawn1 = true;
            }
            if (spawn2Action.WasPressedThisFrame())
            {
                spawn2 = true;
            }
            if (spawn3Action.WasPressedThisFrame())
            {
                spawn3 = true;
            }
            if (spawn4Action.WasPressedThisFrame())
            {
                spawn4 = true;
            }
        }
    }

    // Nouvelle méthode pour activer le panel
    public void OpenInterface()
    {
        if (interfaceUI != null)
        {
            interfaceUI.SetActive(true); // Affiche le panel
        }
    }

    // Nouvelle méthode pour désactiver le panel
    public void CloseInterface()
    {
        if (interfaceUI != null)
        {
            interfaceUI.SetActive(false); // Cache le panel
        }
    }

    // Pour la sauvegarde
    public virtual bool Serialize(GlobalSave save)
    {
        save.gameManager.difficulty = difficulty;
        // Only the raw timer is saved; cycleTimer and the displayed hours and minutes are rebuilt
        // from it by Awake and Update.
        save.gameManager.timer = timer;
        save.gameManager.timerFood = timerFood;
        save.gameManager.timerThirst = timerThirst;
        save.gameManager.timerCold = timerCold;
        save.gameManager.coldPoints = ColdPoints;
        save.gameManager.hungerPoints = HungerPoints;
        save.gameManager.thirstPoints = ThirstPoints;
        save.gameManager.healthPoints = healthPoints;
        save.gameManager.sleepTime = sleepTime;
        save.gameManager.inChalet = inChalet;

        return true;
    }
    public virtual bool Deserialize(GlobalSave save)
    {
        difficulty = save.gameManager.difficulty;
        timer = save.gameManager.timer;
        timerFood = save.gameManager.timerFood;
        timerThirst = save.gameManager.timerThirst;
        timerCold = save.gameManager.timerCold;
        // Restored through the clamping setters, so out-of-range saved values are pulled back into
        // 0..100.
        ColdPoints = save.gameManager.coldPoints;
        HungerPoints = save.gameManager.hungerPoints;
        ThirstPoints = save.gameManager.thirstPoints;
        healthPoints = save.gameManager.healthPoints;
        sleepTime = save.gameManager.sleepTime;
        inChalet = save.gameManager.inChalet;

        return true;
    }
}
