/*
 * Shared run state kept in a ScriptableObject asset that scene objects reference. It holds
 * progress and achievement counters, the duckling list and achievement entries. OnEnable resets
 * the counters. UpdateProgress and UpdatedAchievementNumbers raise events for listeners such as
 * MamaDuck.
 */
using LanreNo.Attributes;
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Progress", fileName = "Progress")]
public class Progress : ScriptableObject
{
    #region Events
    public event Action UpdatedAchievementNumbersEvent;
    public event Action UpdatedProgressEvent;
    #endregion
    #region Variables
    /// <summary>
    /// Changed here only through UpdateProgress; MamaDuck reacts once it reaches 3.
    /// </summary>
    public int ProgressCount;

    public DucklingSO[] AllDucklings;
    public int AmountDucklingsFound;

    [Header("Achievement Numbers")]
    public int MaximumTrashInPond = 20;
    public int CollectedTrash = 0;
    public int EatenTrash = 0;
    public int EatenSticks = 0;
    public double PlayTime = 0;
    public float LongPlayTimeIndicator = 600;

    public int AchievementsCollected = 0;
    [Header("Achievements")]
    [ReadOnly] public int AchievementAmount = 12;
    public Achievement Ach_EatAllTrash;
    public Achievement Ach_Eat5Sticks;
    public Achievement Ach_EatSoap;
    public Achievement Ach_CleanedGoop;
    public Achievement Ach_CleanTrash;
    public Achievement Ach_DestroyMachine;
    public Achievement Ach_CollectAllDucklings;
    public Achievement Ach_Collect3Ducks;
    public Achievement Ach_EatKey;
    public Achievement Ach_TakeLong;
    public Achievement Ach_TakeShort;
    public Achievement Ach_AllAchievements;
    #endregion

    #region Unity Methods
    /// <summary>
    /// Only counters are reset; AllDucklings, the achievement entries, MaximumTrashInPond and
    /// LongPlayTimeIndicator keep their asset values.
    /// </summary>
    private void OnEnable()
    {
        ProgressCount = 0;
        AmountDucklingsFound = 0;
        CollectedTrash = 0;
        EatenTrash = 0;
        EatenSticks = 0;
        PlayTime = 0;
        AchievementsCollected = 0;
    }
    #endregion
    #region Methods
    public void UpdateProgress()
    {
        // The count rises before the event fires, so handlers read the new value.
        ProgressCount++;
        UpdatedProgressEvent?.Invoke();
    }

    public void UpdatedAchievementNumbers()
    {
        UpdatedAchievementNumbersEvent?.Invoke();
    }
    #endregion
}
