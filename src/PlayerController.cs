/*
 * Moves the player duck, leads a line of collected ducklings and handles carrying, eating, diving
 * and quacking. Update reads stick input into move and rotates toward it. FixedUpdate moves the
 * rigidbody along its facing and drops breadcrumb positions that the ducklings walk to. Static
 * trigger events from PlayerTriggerListener set the current interactable, machine and key-area
 * state, which the input handlers then act on. _interactable and _carrying are shared by the take,
 * eat, dive and trigger handlers, so each of them must leave both consistent.
 */
using LanreNo.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    #region Variables
    [SerializeField] private Progress _progress;
    [SerializeField] private AchievementManager _achievementManager;

    [Header("Input")]
    [SerializeField] private InputActionManager _inputActionManager;
    [SerializeField] private InputActionsSO _inputActions;

    [Header("Movement")]
    [SerializeField] private float _speed = 5f;
    [SerializeField] private float _turnSpeed = 360f;
    [SerializeField] private float _ducklingOffset = 20f;

    [Header("Player_Rigidbody")]
    [SerializeField] private Rigidbody _rb;
    /// <summary>
    /// Current input on the XZ plane; it is written in Update and read by FixedUpdate.
    /// </summary>
    private Vector3 move;

    [Header("Interaction")]
    [SerializeField] private Transform _takePoint;
    private Interactable _interactable;
    /// <summary>
    /// Height the held object had when picked up, so a drop puts it back at that height; it is 0
    /// when nothing is held.
    /// </summary>
    private float _carryingObjectYPos;
    public bool _carrying;

    [SerializeField] Animator animator;

    private Machine _machine;
    private bool _atMachine;

    [SerializeField] private AudioSource _eatAudio;
    [SerializeField] private AudioSource _diveAudio;
    [SerializeField] private AudioSource _plopAudio;
    [SerializeField] private AudioSource _denyAudio;

    /// <summary>
    /// True while inside a Key trigger; it blocks CarryObject and makes Dive hand over the key.
    /// </summary>
    public bool inKeyArea;

    [Header("Ducklings")]
    public List<Duckling> Ducklings;
    /// <summary>
    /// Breadcrumb trail, oldest first; duckling i walks to entry i + 1.
    /// </summary>
    [SerializeField] private List<Vector3> _lastPlayerPositions;

    [SerializeField] private AudioSource _quackAudio;
    /// <summary>
    /// Static, so listeners need no reference to the player; it carries the player's position at
    /// the moment of the quack.
    /// </summary>
    public static event Action<Vector3> QuackEvent;
    #endregion

    #region Unity Methods
    /// <summary>
    /// The trigger events are static, so they must be removed in OnDisable or a disabled player
    /// would keep receiving them.
    /// </summary>
    private void OnEnable()
    {
        PlayerTriggerListener.PlayerEnteredTriggerEvent += EnteredTrigger;
        PlayerTriggerListener.PlayerLeftTriggerEvent += LeftTrigger;

        _inputActions.P_Take.action.performed += OnTakePerformed;
        _inputActions.P_Eat.action.performed += OnEatPerformed;
        _inputActions.P_Quack.action.performed += OnQuackPerformed;
        _inputActions.P_Dive.action.performed += OnDivePerformed;
    }

    private void OnDisable()
    {
        PlayerTriggerListener.PlayerEnteredTriggerEvent -= EnteredTrigger;
        PlayerTriggerListener.PlayerLeftTriggerEvent -= LeftTrigger;

        _inputActions.P_Take.action.performed -= OnTakePerformed;
        _inputActions.P_Eat.action.performed -= OnEatPerformed;
        _inputActions.P_Quack.action.performed -= OnQuackPerformed;
        _inputActions.P_Dive.action.performed -= OnDivePerformed;
    }

    private void Start()
    {
        ResetDucklings();
    }

    public void ResetDucklings()
    {
        Ducklings = new();
        // The trail is seeded with one position so the last-element lookup in Movement never runs
        // on an empty list.
        _lastPlayerPositions = new List<Vector3> { this.transform.position };
    }

    private void Update()
    {
        GatherInput();
        Look();

        // Escape returns to the StartMenu scene at any time.
        if (Input.GetKeyDown(KeyCode.Escape)) SceneManager.LoadScene("StartMenu");
    }

    private void FixedUpdate()
    {
        Movement();

        // Ducklings only advance while there is input, so they halt when the player halts.
        if (move != Vector3.zero)
        {
            DucklingMovement();
        }
    }
    #endregion

    #region Methods
    #region Input Callbacks
    private void OnTakePerformed(InputAction.CallbackContext _) => CarryObject();
    private void OnEatPerformed(InputAction.CallbackContext _) => EatObject();
    private void OnQuackPerformed(InputAction.CallbackContext _) => Quack();
    private void OnDivePerformed(InputAction.CallbackContext _) => Dive();
    #endregion

    #region Movement
    private void GatherInput()
    {
        // The 2D stick value maps x to X and y to Z, with Y fixed at 0; its magnitude also drives
        // the Speed animator float.
        move = new Vector3(_inputActions.P_Movement.action.ReadValue<Vector2>().x, 0f, _inputActions.P_Movement.action.ReadValue<Vector2>().y);

        animator.SetFloat("Speed", move.magnitude);
    }
    private void Look()
    {
        if (move == Vector3.zero)
            return;

        // The position terms cancel, so this is the look rotation of move itself; the zero check
        // above keeps LookRotation from getting a zero vector.
        var rot = Quaternion.LookRotation(this.transform.position + move - this.transform.position, Vector3.up);
        // _turnSpeed is degrees per second; for example, at 360 and a 0.02 s step the turn is at
        // most 7.2 degrees.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, rot, _turnSpeed * Time.deltaTime);

    }

    private void Movement()
    {
        // The body moves along its current facing rather than along move, so it curves while Look
        // turns it; speed scales with input magnitude.
        _rb.MovePosition(this.transform.position + this.transform.forward * move.magnitude * _speed * Time.deltaTime);

        // A breadcrumb is added only after moving more than _ducklingOffset from the newest one,
        // for example 20 units by default.
        if (move != Vector3.zero && Vector3.Distance(_lastPlayerPositions[_lastPlayerPositions.Count - 1], this.transform.position) > _ducklingOffset)
        {
            // Dropping the oldest entry keeps the trail at most Ducklings.Count + 2 long; for
            // example, with 2 ducklings it holds up to 4 positions.
            if (_lastPlayerPositions.Count > Ducklings.Count + 1)
            {
                _lastPlayerPositions.RemoveAt(0);
            }

            _lastPlayerPositions.Add(this.transform.position);
        }
    }
    #endregion

    #region Interaction
    private void CarryObject()
    {
        // Picking up or dropping needs a current carriable object that is not Placed, and is
        // blocked inside a key area.
        if (_interactable != null && _interactable.Carriable && !_interactable.Placed && !inKeyArea)
        {
            if (!_carrying)
            {
                _plopAudio.Play();

                _carrying = true;
                // The body is made kinematic without gravity so the tween controls it; after the
                // 0.3 s tween it is parented to _takePoint and follows the player.
                Rigidbody rb = _interactable.gameObject.GetComponent<Rigidbody>();
                rb.useGravity = false;
                rb.isKinematic = true;
                _carryingObjectYPos = _interactable.gameObject.transform.position.y;
                Debug.Log(_carryingObjectYPos);
                _interactable.TakeObject();
                LeanTween.move(_interactable.gameObject, _takePoint.position, 0.3f)
                    .setOnComplete(() =>
                    {
                        _interactable.gameObject.transform.SetParent(_takePoint);
                    });
            }
            else
            {
                // A held branch is handed to the machine only when it is at the machine and the
                // machine reports it needs a clog; Placed then blocks picking it up again.
                if (_atMachine && _interactable.name.Contains("Branch") && _machine.ClogNeeded())
                {
                    _machine.ClogMachine(_interactable.gameObject);
                    _interactable.Placed = true;
                }
                else
                {
                    // Otherwise the object tweens back to its pickup height at its current XZ and
                    // is unparented.
                    Vector3 pos = new Vector3(_interactable.gameObject.transform.position.x, _carryingObjectYPos, _interactable.gameObject.transform.position.z);
                    LeanTween.move(_interactable.gameObject, pos, 0.2f);
                    _interactable.gameObject.transform.SetParent(null);
                }

                // TakeObject is called on pick-up and on drop alike.
                _interactable.TakeObject();
                _carrying = false;

                _plopAudio.Play();

                // A placed branch stays kinematic on its clog point; anything dropped gets physics
                // back.
                Rigidbody rb = _interactable.gameObject.GetComponent<Rigidbody>();
                rb.useGravity = !_interactable.Placed;
                rb.isKinematic = _interactable.Placed;
                _carryingObjectYPos = 0f;
            }
        }
    }

    /// <summary>
    /// Eating needs a held, eatable object; a current object that is not eatable only plays the
    /// deny sound.
    /// </summary>
    private void EatObject()
    {
        if (_interactable != null && _carrying && _interactable.Eatable)
        {
            // The object's name picks the effect: branch and trash counters go through Progress
            // and raise its achievement-numbers event, while soap and key award achievements
            // directly.
            if (_interactable.name.Contains("Branch"))
            {
                _progress.EatenSticks++;
                _progress.UpdatedAchievementNumbers();
            }
            else if (_interactable.name.Contains("Trash"))
            {
                _progress.EatenTrash++;
                _progress.UpdatedAchievementNumbers();
            }
            else if (_interactable.name.Contains("Soap"))
            {
                _achievementManager.Ach_EatSoap();
            }
            else if (_interactable.name.Contains("Key"))
            {
                _achievementManager.Ach_EatKey();
            }

            animator.SetTrigger("Eat");
            _eatAudio.Play();
            // References are cleared after Destroy so later handlers do not touch the destroyed
            // object.
            Destroy(_interactable.gameObject);
            _interactable = null;
            _carrying = false;
            _carryingObjectYPos = 0f;
        }
        else if (_interactable != null && !_interactable.Eatable)
        {
            _denyAudio.Play();
        }
    }

    private void Dive()
    {
        // Diving is refused while holding something.
        if (_carrying) return;

        _diveAudio.Play();

        animator.SetTrigger("Dive");

        // The game action map is switched off for 2 seconds, blocking other game input during the
        // dive.
        _inputActionManager.SetGameActionMap(false);
        InvokeUtils.Invoke(this, () => { _inputActionManager.SetGameActionMap(true); }, 2);

        // The key flag is cleared before scheduling, so a second dive cannot queue GiveKey again;
        // GiveKey runs 1 s later through Invoke by method name.
        if (inKeyArea)
        {
            inKeyArea = false;
            Invoke("GiveKey", 1f);
        }
    }

    /// <summary>
    /// Repeats the pickup steps of CarryObject for the key, relying on _interactable having been
    /// set when the Key trigger was entered.
    /// </summary>
    private void GiveKey()
    {
        _carrying = true;
        _carryingObjectYPos = _interactable.gameObject.transform.position.y;
        Debug.Log(_carryingObjectYPos);
        _interactable.TakeObject();
        LeanTween.move(_interactable.gameObject, _takePoint.position, 0.3f)
            .setOnComplete(() =>
            {
                _interactable.gameObject.transform.SetParent(_takePoint);
            });
    }

    private void Quack()
    {
        _quackAudio.Play();
        animator.SetTrigger("Quack");
        QuackEvent?.Invoke(this.transform.position);
    }

    private void DucklingMovement()
    {
        // Both bounds are needed: ducklings without a matching breadcrumb yet stay where they are.
        for (int i = 0; i < Ducklings.Count && i + 1 < _lastPlayerPositions.Count; i++)
        {
            // Each duckling keeps its own height and only takes XZ from the breadcrumb.
            Vector3 pos = new Vector3(_lastPlayerPositions[i + 1].x, Ducklings[i].gameObject.transform.position.y, _lastPlayerPositions[i + 1].z);
            // Ducklings use the player's _speed.
            Ducklings[i].gameObject.transform.position = Vector3.MoveTowards(Ducklings[i].gameObject.transform.position, pos, _speed * Time.deltaTime);
            Ducklings[i].transform.forward = (pos - Ducklings[i].gameObject.transform.position).normalized;
        }
    }
    #endregion

    #region Trigger
    /// <summary>
    /// Dispatches on the collider tag; the current interactable is only replaced when nothing is
    /// held, so the held object stays referenced.
    /// </summary>
    private void EnteredTrigger(string tag, GameObject go)
    {
        if (tag == "Interactable")
        {
            if (!_carrying)
                _interactable = go.GetComponent<Interactable>();
        }
        else if (tag == "Duckling")
        {
            Duckling duckling = go.GetComponent<Duckling>();
            if (duckling != null)
            {
                // The duckling's collider is disabled so it cannot be added to the list twice.
                duckling.EnableCollider(false);
                Ducklings.Add(duckling);
            }
        }
        else if (tag == "Machine")
        {
            Machine machine = go.GetComponent<Machine>();
            if (machine != null)
            {
                _machine = machine;
                _atMachine = true;
                // Entering a machine runs CarryObject at once. A held branch the machine needs is
                // clogged in; with nothing held, the current interactable is picked up if the
                // guards allow it.
                CarryObject();
            }
        }
        else if(tag == "Key")
        {
            inKeyArea = true;
            if (!_carrying)
                _interactable = go.GetComponent<Interactable>();
        }
    }

    /// <summary>
    /// Mirrors EnteredTrigger for interactables, machines and keys; leaving a duckling's trigger
    /// changes nothing.
    /// </summary>
    private void LeftTrigger(string tag, GameObject go)
    {
        if (tag == "Interactable")
        {
            if (!_carrying)
                _interactable = null;
        }
        else if (tag == "Machine")
        {
            _machine = null;
            _atMachine = false;
        }
        else if (tag == "Key")
        {
            inKeyArea = false;
            if (!_carrying)
                _interactable = null;
        }
    }
    #endregion
    #endregion
}
