using UnityEngine;

/// <summary>
/// A duckling in the pond. Touching it marks it found and counts it in Progress; the player then
/// adds it to the line that follows the duck.
/// </summary>
public class Duckling : MonoBehaviour
{
    #region Variables
    [SerializeField] private Progress _progress;
    public DucklingSO DucklingSO;
    #endregion

    #region Unity Methods
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            DucklingSO.Found = true;
            _progress.AmountDucklingsFound++;
        }
    }
    #endregion

    #region Methods
    public void EnableCollider(bool enable)
    {
        GetComponent<Collider>().enabled = enable;
    }
    #endregion
}
