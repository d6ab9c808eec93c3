using UnityEngine;

/// <summary>
/// Shared asset for one duckling. The tutorial duckling and the pond duckling with the same asset
/// share whether it was found.
/// </summary>
[CreateAssetMenu(menuName = "Duckling")]
public class DucklingSO : ScriptableObject
{
    public bool Found;
}
