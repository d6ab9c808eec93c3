using UnityEngine;

/// <summary>
/// Unlocks the achievements of the shared Progress asset, each once, and counts the play time.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    #region Variables
    [SerializeField] private Progress _progress;
    #endregion

    #region Unity Methods
    private void OnEnable()
    {
        _progress.UpdatedAchievementNumbersEvent += CheckAchievementNumbers;
    }

    private void OnDisable()
    {
        _progress.UpdatedAchievementNumbersEvent -= CheckAchievementNumbers;
    }

    private void Update()
    {
        _progress.PlayTime += Time.deltaTime;
    }
    #endregion

    #region Methods
    public void Ach_CleanedGoop() => Unlock(_progress.Ach_CleanedGoop, nameof(Ach_CleanedGoop));
    public void Ach_TakeShort() => Unlock(_progress.Ach_TakeShort, nameof(Ach_TakeShort));
    public void Ach_Collect3Ducklings() => Unlock(_progress.Ach_Collect3Ducks, nameof(Ach_Collect3Ducklings));
    public void Ach_AllAchievements() => Unlock(_progress.Ach_AllAchievements, nameof(Ach_AllAchievements));
    public void Ach_EatSoap() => Unlock(_progress.Ach_EatSoap, nameof(Ach_EatSoap));
    public void Ach_EatKey() => Unlock(_progress.Ach_EatKey, nameof(Ach_EatKey));

    /// <summary>
    /// Runs when the player has eaten a branch or trash.
    /// </summary>
    private void CheckAchievementNumbers()
    {
        if (_progress.EatenTrash >= _progress.MaximumTrashInPond)
            Unlock(_progress.Ach_EatAllTrash, nameof(_progress.Ach_EatAllTrash));

        if (_progress.EatenSticks >= 5)
            Unlock(_progress.Ach_Eat5Sticks, nameof(_progress.Ach_Eat5Sticks));
    }

    private void Unlock(Achievement achievement, string name)
    {
        // An achievement counts once, however often its condition is met again.
        if (achievement.Done) return;

        achievement.Done = true;
        _progress.AchievementsCollected++;
        Debug.Log("Achievement unlocked: " + name);
    }
    #endregion
}
