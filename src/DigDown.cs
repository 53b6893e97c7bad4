/*
 * At Start, moves the object 3 units below its parent and resets its world rotation.
 */
using UnityEngine;

public class DigDown : MonoBehaviour
{
    private Transform parent;
    
    void Start()
    {
        parent = transform.parent;
        transform.position = parent.position + Vector3.down * 3;
        transform.rotation = Quaternion.identity;
    }
}
