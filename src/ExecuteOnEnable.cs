/*
 * Invokes one inspector-wired UnityEvent each time this component is enabled and another each time
 * it is disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class ExecuteOnEnable : MonoBehaviour
{
    [Header("On Enable")]
    [SerializeField] private UnityEvent executeOnStart;

    [Header("On Disable")]
    [SerializeField] private UnityEvent executeOnEnd;
    
    void OnEnable()
    {
        executeOnStart.Invoke();
    }

    void OnDisable()
    {
        executeOnEnd.Invoke();
    }
}
