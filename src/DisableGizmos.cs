/*
 * Marked to execute in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DisableGizmos : MonoBehaviour
{
    private void Awake()
    {
    }
}
