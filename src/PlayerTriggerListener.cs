/*
 * Raises static events carrying the tag and object of any tagged collider that enters or leaves
 * this object's trigger; untagged colliders are ignored.
 */
using UnityEngine;

public class PlayerTriggerListener : MonoBehaviour
{
    #region Events
    public static event System.Action<string, GameObject> PlayerEnteredTriggerEvent;
    public static event System.Action<string, GameObject> PlayerLeftTriggerEvent;
    #endregion

    #region Unity Methods
    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Untagged")) PlayerEnteredTriggerEvent?.Invoke(other.tag, other.gameObject);
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Untagged")) PlayerLeftTriggerEvent?.Invoke(other.tag, other.gameObject);
    }
    #endregion
}
