/*
 * Lowers thirst and hunger each frame and raises a thought the first time each falls to 30, then
 * refills a need to 100 when it reaches 0. The flags are never cleared, so each thought fires
 * once; at 0.5 per second, thirst reaches 30 after 140 seconds.
 */
using UnityEngine;

public class PlayerStatusDialogue : MonoBehaviour
{
    public float thirst = 100f;
    public float hunger = 100f;
    public float thirstDecreaseSpeed = 0.5f;
    public float hungerDecreaseSpeed = 0.3f;
    public PlayerThoughts thoughts;

    bool isThirsty = false;
    bool isHunger = false;

    // Update is called once per frame
    void Update()
    {
        thirst -= thirstDecreaseSpeed * Time.deltaTime;
        hunger -= hungerDecreaseSpeed * Time.deltaTime;

        if (thirst <= 30 && !isThirsty)
        {
            isThirsty = true;
            thoughts.OnThristy();
        }
        if (hunger <= 30 && !isHunger)
        {
            isHunger = true;
            thoughts.OnHunger();
        }

        if (thirst <= 0) thirst = 100;
        if (hunger <= 0) hunger = 100;
    }
}
