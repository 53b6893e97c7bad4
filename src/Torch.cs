/*
 * Counts timeLife down each frame and clears UseItems.hotTorch once it reaches zero.
 */
using UnityEngine;

public class Torch : MonoBehaviour
{
    public float timeLife;
    private void Update()
    {
        timeLife -= Time.deltaTime;
        if(timeLife <= 0f)
        {
            UseItems.instance.hotTorch = false;
        }
    }
}
