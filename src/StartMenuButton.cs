using UnityEngine;

public class StartMenuButton : MonoBehaviour
{
    [SerializeField] private AudioSource _hoverAudio;

    /// <summary>
    /// Unity only sends OnMouseEnter when the pointer moves onto this object's collider, so the
    /// sound plays once per hover.
    /// </summary>
    public void OnMouseEnter()
    {
        _hoverAudio.Play();
    }
}
