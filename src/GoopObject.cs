/*
 * Moves a spawned goop blob across the floor and removes it when soap touches it. Init stores a
 * bounds snapshot and launches the blob shortly after. For about three seconds the blob coasts,
 * and after that Update gives it a new random velocity every frame, while a moving blob outside
 * the bounds is stopped. On contact with soap it plays a clip, raises RemovedGoopEvent so the
 * spawner can update its count, and destroys itself.
 */
using System;
using LanreNo.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

public class GoopObject : MonoBehaviour
{
    [SerializeField]
    private Rigidbody _rb;

    private Collider _collider;
    private Bounds _bounds;

    public event Action<GoopObject> RemovedGoopEvent;

    private float _startingTime;
    private bool _startingVelocity = true;
    
    [SerializeField]
    private AudioSource _cleanAudio;
    
    public void Init(Collider collider)
    {
        _collider = collider;
        // Bounds is a struct, so this keeps the collider's extent at this moment, and later
        // changes to the collider are not seen.
        _bounds = _collider.bounds;
        
        InvokeUtils.Invoke(this, () => { Yeet(_rb); }, 0.02f);
    }

    private void Update()
    {
        if (_startingVelocity)
        {
            if(_startingTime <= 3)
            {
                _startingTime += Time.deltaTime;

            }
            else
            {
                _startingVelocity = false;
            }

        }
        
        if (_rb.velocity != Vector3.zero && !_bounds.Contains(transform.position))
        {
            Debug.Log("Outside Bounds!");
            _rb.velocity = Vector3.zero;
        }

        else if (!_startingVelocity)
        {
            _rb.velocity = new Vector3(Random.Range(-3, -6), 0 , Random.Range(-5, 6));
        }
    }

    private void Yeet(Rigidbody rb)
    {
        Vector3 yeet = new Vector3(Random.Range(-13, -15), 0, Random.Range(-14, 15));
        rb.velocity = yeet;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Interactable"))
        {
            if (other.name.Contains("Soap"))
            {
                // The clip plays apart from the blob, so destroying the blob does not cut it off.
                AudioSource.PlayClipAtPoint(_cleanAudio.clip, transform.position);
                RemovedGoopEvent?.Invoke(this);
                Destroy(gameObject);
            }
        }
    }
}
