/*
 * Holds references to the player's input actions in an asset created from the Input menu, so
 * components can share one set.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[CreateAssetMenu(menuName = "Input/Input Actions")]
public class InputActionsSO : ScriptableObject
{
    public InputActionReference P_Movement;
    public InputActionReference P_Quack;
    public InputActionReference P_Eat;
    public InputActionReference P_Take;
    public InputActionReference P_Dive;
    public InputActionReference Any;
}
