using UnityEngine;

/// <summary>
/// Turns the game's input on when the scene wakes and switches the game's action map off and on.
/// </summary>
public class InputActionManager : MonoBehaviour
{
    #region Variables
    [SerializeField] private InputActionsSO _inputActions;
    #endregion

    #region Unity Methods
    private void Awake()
    {
        SetGameActionMap(true);
        _inputActions.Any.action.Enable();
    }
    #endregion

    #region Methods
    /// <summary>
    /// The game's map is the one the P_ actions belong to; Any stays as it is.
    /// </summary>
    public void SetGameActionMap(bool enable)
    {
        if (enable)
            _inputActions.P_Movement.action.actionMap.Enable();
        else
            _inputActions.P_Movement.action.actionMap.Disable();
    }
    #endregion
}
