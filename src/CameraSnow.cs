/*
 * Keeps the camera 100 units above the player found by tag at Start, and publishes its
 * orthographic size once and its X/Z position every frame as global shader floats.
 */
using UnityEngine;

public class CameraSnow : MonoBehaviour
{
    Transform m_Player; //the main character

    void Start()
    {
        m_Player = GameObject.FindGameObjectWithTag("Player").transform;
        Shader.SetGlobalFloat("_CameraSize", GetComponent<Camera>().orthographicSize);
    }

    void Update()
    {
        transform.position = m_Player.position + Vector3.up * 100; //following the character by this offset
        Shader.SetGlobalFloat("_CameraPositionX", transform.position.x);
        Shader.SetGlobalFloat("_CameraPositionZ", transform.position.z);
    }
}
