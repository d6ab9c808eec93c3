using LanreNo.Attributes;
using UnityEngine;

public class PlayerFollowCamera : MonoBehaviour
{
    #region Variables
    [SerializeField] private float _offset = 10f;

    [SerializeField] private Transform _player;
    #endregion

    // Start is called before the first frame update
    private void Start()
    {
        
    }

    // Update is called once per frame
    private void Update()
    {
        // Follows only on X and Z, keeps its own height and stays _offset units behind on Z.
        // Rotation is left unchanged.
        this.transform.position = new Vector3(_player.position.x, this.transform.position.y, _player.position.z - _offset);
    }
}
