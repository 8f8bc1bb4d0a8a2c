/*
 * Keeps target's active state opposite to this component's enabled state.
 */
using UnityEngine;

public class ReverseSwitch : MonoBehaviour
{
    [SerializeField] private GameObject target;

    private void OnEnable()
    {
        target.SetActive(false);
    }
    private void OnDisable()
    {
        target.SetActive(true);
    }
}
