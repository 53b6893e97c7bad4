/*
 * Rolls a new random fog target several times per day cycle and eases the HDRP fog's mean free
 * path toward it every frame. Start fills the lookup tables and finds a Fog override on the global
 * volume's shared profile, adding one if none exists. Update counts time until a quarter of
 * GameManager's cycleTimer has passed, by default, then picks one of four fog distances.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

public class weatherCycle : MonoBehaviour
{
    public Volume globalVolume;
    private Fog fog;

    private float speed = 0.4f;

    public int weatherCycleNumber = 4;

    public float updateTimer;
    private float[] fogValue;
    private float[] snowValue;

    public float targetFog;

    void Start()
    {
       // Mean free path choices, shortest for the densest fog.
       fogValue = new float[4];
        fogValue [0] = 15;
        fogValue [1] = 30;
        fogValue [2] = 60;
        fogValue [3] = 160;

        snowValue = new float[5]; 
        snowValue [0] = 0;
        snowValue [1] = 10;
        snowValue [2] = 30;
        snowValue [3] = 50;
        snowValue [4] = 100;
        
        // choper le fog pour changer les valeur d'apres
        if (!globalVolume.sharedProfile.TryGet<Fog>(out fog))
        {
            // Being the shared profile, the added override goes into the profile asset itself, not
            // a per-volume copy.
            fog = globalVolume.sharedProfile.Add<Fog>(false);
            // Added with its parameters off, so the mean free path is turned on to take effect.
            fog.meanFreePath.overrideState = true;
        }
    }  
    void Update()
    {

        // With weatherCycleNumber 4 and a cycleTimer of 400, a new target is rolled every 100
        // seconds.
        if (updateTimer < GameManager.instance.cycleTimer / weatherCycleNumber)
        {

            updateTimer += Time.deltaTime;
        }
        else 
        {
            Debug.Log("rolling weather");


            updateTimer = 0;


            // Random.Range with integers excludes the upper bound, so the index is 0 to 3.
            int fogIndex = Random.Range(0, 4);
            int snowIndex = Random.Range(0, 5);

            targetFog = fogValue[fogIndex];

        }

        if (targetFog != fog.meanFreePath.value)
        {
            // Each frame closes a fraction deltaTime*0.4 of the remaining gap, e.g. about 0.0067
            // at 60 fps, so the fog approaches the target smoothly without ever jumping.
            fog.meanFreePath.value = Mathf.Lerp(fog.meanFreePath.value, targetFog, Time.deltaTime * speed);

        }

    }

 
}
