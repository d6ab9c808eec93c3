/*
 * Shows a helper object while a player who is not carrying anything is inside this object's
 * trigger, and toggles it when the object is taken. Once a fixed object is placed, the helper
 * stays hidden and triggers are ignored.
 */
using UnityEngine;

public class Interactable : MonoBehaviour
{
    public bool Carriable;
    public bool Eatable;
    public bool FixedAfterDropping;
    public bool Placed;

    [SerializeField]
    private GameObject _interactHelper;

    [SerializeField]
    private Collider collider;

    private void Start()
    {
        _interactHelper.SetActive(false);
    }

    public void TakeObject()
    {
        if (FixedAfterDropping && Placed)
        {
            _interactHelper.SetActive(false);
            return;
        }
        _interactHelper.SetActive(!_interactHelper.activeInHierarchy);
        // Objects named Soap keep their collider while carried, which GoopObject's trigger needs
        // in order to remove goop.
        if (!gameObject.name.Contains("Soap"))
        {
            collider.enabled = !collider.enabled;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (FixedAfterDropping && Placed)
        {
            return;
        }
        if (other.CompareTag("Player") && !other.GetComponent<PlayerController>()._carrying)
        {
            _interactHelper.SetActive(true);
        }
    }
    
    private void OnTriggerExit(Collider other)
    {
        if (FixedAfterDropping && Placed)
        {
            return;
        }
        // The helper is hidden on exit even when the player is carrying something.
        if (other.CompareTag("Player"))
        {
            _interactHelper.SetActive(false);
        }
    }
}
