/*
 * Each frame, rotates a UI needle about its Z axis by the player's yaw in degrees.
 */
using UnityEngine;

public class Compass : MonoBehaviour
{
    public Transform player;
    public RectTransform needle;

    void Update()
    {
        float angle = player.eulerAngles.y;
        needle.localEulerAngles = new Vector3(0, 0, angle);
    }
}
