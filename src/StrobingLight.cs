/*
 * Blinks a light by activating and deactivating its GameObject on a fixed period.
 */
using UnityEngine;

public class StrobingLight : MonoBehaviour
{

    [SerializeField] Light light;
    [SerializeField] float frequency;

    float timer = 0;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (light == null)
            return;
        timer += Time.deltaTime;
        // The period is 1/frequency seconds; the light is on in the first half and off in the
        // second, e.g. frequency 2 gives 0.25 s on, then 0.25 s off.
        if (timer >= 1 / frequency)
        {
            timer = 0;
        }
        if (timer >= 1/(2 * frequency))
        {
            light.gameObject.SetActive(false);
        }
        else
        {
            light.gameObject.SetActive(true);
        }

    }        
        
}
