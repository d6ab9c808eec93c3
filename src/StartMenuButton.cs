using UnityEngine;

public class StartMenuButton : MonoBehaviour
{
    [SerializeField] private AudioSource _hoverAudio;

    /// <summary>
    /// Unity only sends OnMouseOver when this object has a collider under the pointer.
    /// </summary>
    public void OnMouseOver()
    {
        _hoverAudio.Play();
    }
}
