using System;

/// <summary>
/// One achievement of the run, kept in the Progress asset.
/// </summary>
[Serializable]
public class Achievement
{
    public bool Done;
}
