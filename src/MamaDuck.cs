/*
 * Reveals the mother duck once enough progress is made, and starts the ending when the player
 * reaches her. It subscribes to the shared Progress asset's progress event. From the third update
 * on, each update shows the duck, enables its trigger, plays a quack and briefly moves an
 * on-screen indicator toward the duck's screen position. When the player enters the trigger, it
 * locks movement input and grants achievements based on play time, found ducklings and the
 * achievement total. Then it activates the ending object.
 */
using LanreNo.Utils;
using TMPro;
using UnityEngine;

public class MamaDuck : MonoBehaviour
{
    #region Variables
    [SerializeField] private Progress _progress;
    [SerializeField] private InputActionsSO _inputActions;
    [SerializeField] private AchievementManager _achievementManager;

    [SerializeField] private GameObject _mamaDuck;
    [SerializeField] private AudioSource _quackAudio;
    [SerializeField] private RectTransform _indicatorUI;
    [SerializeField] private Collider _triggerCollider;

    [Header("End")]
    [SerializeField] private GameObject _endingManager;

    /// <summary>
    /// Reused buffer for GetWorldCorners, which fills it with bottom-left, top-left, top-right and
    /// bottom-right corners in that order.
    /// </summary>
    private Vector3[] _corners = new Vector3[4];
    #endregion

    #region Unity Methods
    private void OnEnable()
    {
        _progress.UpdatedProgressEvent += QuackBack;
    }

    private void OnDisable()
    {
        _progress.UpdatedProgressEvent -= QuackBack;
    }
    #endregion

    #region Methods
    public void EnableCollider(bool enable)
    {
        _triggerCollider.enabled = enable;
    }

    private void QuackBack()
    {
        // The check is >= rather than ==, so every progress update after the third replays the
        // quack and indicator.
        if (_progress.ProgressCount >= 3)
        {
            _mamaDuck.SetActive(true);
            EnableCollider(true);
            _quackAudio.Play();

            ShowOnScreen();
        }
    }

    private void ShowOnScreen()
    {
        // WorldToScreenPoint returns pixel coordinates, and Camera.main needs a camera tagged
        // MainCamera.
        Vector3 worldPos = Camera.main.WorldToScreenPoint(this.transform.position);

        _indicatorUI.GetWorldCorners(_corners);
        // Moving the indicator by this offset would put its pivot on the duck's screen point; the
        // corners are read before that move.
        Vector3 relativePos = worldPos - _indicatorUI.position;

        // Each axis of the offset is clamped with the pre-move corners; for example, with
        // corners[0].x = 50 and corners[3].x = 150 on a 1920-wide screen, x is kept within -50 to
        // 1770.
        relativePos.x = Mathf.Clamp(relativePos.x, -_corners[0].x, Screen.width - _corners[3].x);
        relativePos.y = Mathf.Clamp(relativePos.y, -_corners[0].y, Screen.height - _corners[1].y);

        _indicatorUI.gameObject.SetActive(true);
        _indicatorUI.position += relativePos;

        // The indicator is hidden again after a 3 second delay scheduled through InvokeUtils.
        InvokeUtils.Invoke(this, () => { _indicatorUI.gameObject.SetActive(false); }, 3f);
    }
    #endregion

    #region Triggers
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _inputActions.P_Movement.action.Disable();
            // Turning the trigger off stops a second entry from running the ending steps again.
            _triggerCollider.enabled = false;

            // Reaching the duck before LongPlayTimeIndicator, which defaults to 600 in Progress,
            // grants the short-run achievement.
            if(_progress.PlayTime < _progress.LongPlayTimeIndicator)
            {
                _achievementManager.Ach_TakeShort();
            }

            // Counts DucklingSO entries marked Found; for example, 3 or more found grants the
            // three-duckling achievement. If the collect-all achievement is already done, the
            // count is set to 10 instead.
            if (!_progress.Ach_CollectAllDucklings.Done)
            {
                int ducklings = 0;
                foreach (DucklingSO d in _progress.AllDucklings)
                {
                    if (d.Found) ducklings++;
                }

                _progress.AmountDucklingsFound = ducklings;
                if (ducklings >= 3)
                {
                    _achievementManager.Ach_Collect3Ducklings();
                }
            }
            else
            {
                _progress.AmountDucklingsFound = 10;
            }

            // This check runs after the other awards in this method.
            if (_progress.AchievementsCollected >= _progress.AchievementAmount)
            {
                _achievementManager.Ach_AllAchievements();
            }
            

            _endingManager.SetActive(true);
        }
    }
    #endregion
}
