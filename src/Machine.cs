/*
 * Spawns goop blobs on a timer up to a cap and tracks how many exist through each blob's removal
 * event. Clogging moves branches onto clog points and lengthens the spawn cooldown. At the needed
 * count it stops spawning, turns the lights red, advances progress and plays a sound. Once no clog
 * is needed, removing the last blob grants an achievement.
 */
using LanreNo.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

public class Machine : MonoBehaviour
{
    [Header("Progress")]
    [SerializeField]
    private Progress _progress;
    [SerializeField]
    private AchievementManager _achievementManager;
    
    
    [SerializeField]
    private GameObject bulb;
    [SerializeField]
    private GameObject Robot_Light;
    
    
    [Header("Goop")]
    private bool _shouldGoop = true;
    [SerializeField]
    private Transform _goopSpawnPoint;
    [SerializeField]
    private Transform _goopSpawn;
    [SerializeField]
    private Collider _goopBounds;
    
    [SerializeField]
    private GoopObject _goopPrefab;

    [SerializeField] 
    private float _goopSpawnCoolDown = 5;
    private int _goopAmount;
    private float _timeCount;
    [SerializeField]
    private Material _redLight;

    [SerializeField] 
    private AudioSource _successAudio;
    
    [SerializeField]
    private int MAX_GOOP_AMOUNT = 200;
    
    [SerializeField]
    private int NEEDED_CLOG_AMOUNTS = 5;
    
    [Header("Clogging")]
    [SerializeField]
    private Transform[] _clogPoints;
    private int _clogAmounts;

    private void Start()
    {
        _clogAmounts = 0;
    }

    private void Update()
    {
        if (!_shouldGoop || _goopAmount >= MAX_GOOP_AMOUNT)
        {
            return;
        }
        
        // The timer only runs while spawning is allowed, and it resets to zero, so any time past
        // the cooldown is dropped.
        _timeCount += Time.deltaTime;
        if (_timeCount >= _goopSpawnCoolDown)
        {
            _timeCount = 0;
            GoopObject goopObject = Instantiate(_goopPrefab, _goopSpawnPoint.position, Quaternion.identity, _goopSpawn.gameObject.transform);
            // Subscribed here so each blob's removal decrements _goopAmount, and RemovedGoop
            // unsubscribes it.
            goopObject.RemovedGoopEvent += RemovedGoop;
            goopObject.Init(_goopBounds);
            _goopAmount++;
        }
    }

    private void RemovedGoop(GoopObject goopObject)
    {
        _goopAmount--;
        goopObject.RemovedGoopEvent -= RemovedGoop;
        
        // Fires only after clogging is complete, on the removal that brings the count to zero.
        if (!ClogNeeded() && _goopAmount <= 0)
        {
            _achievementManager.Ach_CleanedGoop();
        }
    }

    public bool ClogNeeded()
    {
        return _clogAmounts < NEEDED_CLOG_AMOUNTS;
    }
    
    public void ClogMachine(GameObject branch)
    {
        // _clogAmounts indexes the next free clog point, and branches beyond the array length are
        // ignored.
        if (_clogAmounts < _clogPoints.Length)
        {
            LeanTween.move(branch, _clogPoints[_clogAmounts], 0.5f);
            LeanTween.rotate(branch, _clogPoints[_clogAmounts].rotation.eulerAngles, 0.5f);
            branch.transform.SetParent(_clogPoints[_clogAmounts]);
            // With the default cooldown of 5, after two clogs blobs spawn every 15 seconds.
            _goopSpawnCoolDown += 5;
            _clogAmounts++;
            if (!ClogNeeded())
            {
                _shouldGoop = false;
                bulb.GetComponent<MeshRenderer>().material = _redLight;
                Robot_Light.GetComponent<MeshRenderer>().material = _redLight;


                _progress.UpdateProgress();
                _successAudio.Play();
            }
        }
    }
}
