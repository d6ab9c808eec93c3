/*
 * Drives a linear tutorial in which Update moves _currentTutStep forward one enum value at a time
 * when that step's condition holds, hiding the step's collider object and enabling the next input
 * action. Mama duck lines from _mamaDuckTextsIntro are typed out by TypeSentence, and any input
 * press either completes the line being typed or hides the box. Player triggers tagged
 * IntroTrigger advance the dialogue. At the Explosion step, the next such trigger resets ducklings
 * and progress, shows the scene ducklings and resumes the dialogue a second later. Running past
 * the last line loads the StartMenu scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using LanreNo.Attributes;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialManager : MonoBehaviour
{
    public enum TutorialStep
    {
        CollectDucklings,
        TakeObject,
        LetGo,
        Dive,
        EatObject,
        Quack,
        Explosion
    }

    /// <summary>
    /// Shown in the inspector but set only by code, starting at CollectDucklings in Start.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    private TutorialStep _currentTutStep;
    [SerializeField]
    private PlayerController _playerController;
    [SerializeField]
    private InputActionsSO _inputActions;
    [SerializeField]
    private Progress _progress;
    [SerializeField]
    private MamaDuck _mamaDuck;
    [SerializeField]
    private GameObject[] _allDucklings;
    [SerializeField]
    private GameObject[] _allSceneDucklings;
    [SerializeField]
    private AudioSource _explosionSound;

    [Header("Mama Duck Convo")]
    [SerializeField]
    private GameObject _mamaDuckConvo;
    [SerializeField]
    [TextArea]
    private string[] _mamaDuckTextsIntro;
    [SerializeField]
    private TextMeshProUGUI _textDialogue;
    /// <summary>
    /// True from when a typing coroutine starts until it ends or is stopped; Update reads it to
    /// choose between completing the line and closing the box.
    /// </summary>
    private bool _coroutineRunning;
    private IEnumerator _typingCoroutine;
    /// <summary>
    /// StartMamaDuckConvo shows index 0 without changing this, and NextText increments before use,
    /// so with three lines the triggers show indices 1 and 2 and the next trigger ends the
    /// tutorial.
    /// </summary>
    private int _currentText;

    [Header("Collider")]
    [SerializeField]
    private GameObject[] _cols;
    [SerializeField]
    private GameObject _col_CollectDucklings;
    [SerializeField]
    private GameObject _col_TakeObject;
    [SerializeField]
    private GameObject _col_LetGo;
    [SerializeField]
    private GameObject _col_Dive;
    [SerializeField]
    private GameObject _col_EatObject;
    [SerializeField]
    private GameObject _col_Quack;

    void Start()
    {
        // These four actions start disabled and are enabled one by one as Update reaches their
        // steps.
        _inputActions.P_Take.action.Disable();
        _inputActions.P_Eat.action.Disable();
        _inputActions.P_Quack.action.Disable();
        _inputActions.P_Dive.action.Disable();

        _currentTutStep = TutorialStep.CollectDucklings;
        _mamaDuck.EnableCollider(false);

        // Desactive Ducklings
        foreach (var item in _allSceneDucklings)
            item.SetActive(false);
    }

    void Update()
    {
        // While a line is still typing, a press stops the coroutine and writes the whole line at
        // once.
        if (_inputActions.Any.action.WasPerformedThisFrame())
        {
            if (_coroutineRunning)
            {
                StopCoroutine(_typingCoroutine);
                _textDialogue.text = _mamaDuckTextsIntro[_currentText];
                _coroutineRunning = false;
            }
            else
            {
                _mamaDuckConvo.SetActive(false);
            }
        }

        // The else-if chain advances at most one step per frame, so an action enabled in one frame
        // can only count in a later frame. Take and LetGo are judged by the carrying flag, while
        // Dive, Eat and Quack need their action performed that frame.
        if (_currentTutStep == TutorialStep.CollectDucklings && _progress.AmountDucklingsFound >= 10)
        {
            _col_CollectDucklings.SetActive(false);
            _currentTutStep = TutorialStep.TakeObject;
            StartMamaDuckConvo();
            _inputActions.P_Take.action.Enable();
        }
        else if (_currentTutStep == TutorialStep.TakeObject && _playerController._carrying)
        {
            _col_TakeObject.SetActive(false);
            _currentTutStep = TutorialStep.LetGo;
        }
        else if (_currentTutStep == TutorialStep.LetGo && !_playerController._carrying)
        {
            _col_LetGo.SetActive(false);
            _currentTutStep = TutorialStep.Dive;
            _inputActions.P_Dive.action.Enable();
        }
        else if (_currentTutStep == TutorialStep.Dive && _inputActions.P_Dive.action.WasPerformedThisFrame())
        {
            _col_Dive.SetActive(false);
            _currentTutStep = TutorialStep.EatObject;
            _inputActions.P_Eat.action.Enable();
        }
        else if (_currentTutStep == TutorialStep.EatObject && _inputActions.P_Eat.action.WasPerformedThisFrame())
        {
            _col_EatObject.SetActive(false);
            _currentTutStep = TutorialStep.Quack;
            _inputActions.P_Quack.action.Enable();
        }
        else if (_currentTutStep == TutorialStep.Quack && _inputActions.P_Quack.action.WasPerformedThisFrame())
        {
            _col_Quack.SetActive(false);
            // Update has no branch that leaves Explosion; EnteredTrigger handles what happens
            // next.
            _currentTutStep = TutorialStep.Explosion;
        }
    }

    /// <summary>
    /// The pairing with OnDisable stops trigger events from reaching this manager while it is
    /// disabled, including after NextText deactivates it.
    /// </summary>
    private void OnEnable()
    {
        PlayerTriggerListener.PlayerEnteredTriggerEvent += EnteredTrigger;
    }

    private void OnDisable()
    {
        PlayerTriggerListener.PlayerEnteredTriggerEvent -= EnteredTrigger;
    }

    private void EnteredTrigger(string tag, GameObject go)
    {
        // Each IntroTrigger object is destroyed once used, so each one advances the dialogue only
        // once.
        if(tag == "IntroTrigger")
        {
            // Invoke Next Convo Part
            if (_currentTutStep != TutorialStep.Explosion)
            {
                NextText();
                Destroy(go);
            }
            else
            {
                _explosionSound.Play();
                Destroy(go);

                // Explosion
                foreach (var item in _allDucklings)
                {
                    // Ducklings with a Duckling component also have their DucklingSO reset to not
                    // found.
                    item.SetActive(false);
                    if(item.GetComponent<Duckling>() != null)
                        item.GetComponent<Duckling>().DucklingSO.Found = false;
                }
                _mamaDuck.gameObject.SetActive(false);
                _playerController.ResetDucklings();
                // Zeroing the count cannot restart the tutorial, because the step stays Explosion.
                _progress.AmountDucklingsFound = 0;

                foreach (var item in _allSceneDucklings)
                    item.SetActive(true);

                // Start Mama Duck Epilogue Dialogue
                Invoke("NextText", 1f);
            }
        }
    }

    /// <summary>
    /// _typingCoroutine is kept so that Update and NextText can stop this line early.
    /// </summary>
    private void StartMamaDuckConvo()
    {
        _mamaDuckConvo.SetActive(true);
        _typingCoroutine = TypeSentence(_mamaDuckTextsIntro[0], _textDialogue);
        _coroutineRunning = true;
        StartCoroutine(_typingCoroutine);
    }

    private void NextText()
    {
        _mamaDuckConvo.SetActive(true);
        _currentText++;

        if (_currentText < _mamaDuckTextsIntro.Length)
        {
            // A line still typing is stopped, so only the new line writes to the text.
            if (_coroutineRunning) StopCoroutine(_typingCoroutine);
            _typingCoroutine = TypeSentence(_mamaDuckTextsIntro[_currentText], _textDialogue);
            _coroutineRunning = true;
            StartCoroutine(_typingCoroutine);
        }
        else
        {
            _mamaDuckConvo.SetActive(false);
            gameObject.SetActive(false);
            SceneManager.LoadScene("StartMenu");
        }
    }

    /// <summary>
    /// Clears the text, then appends one character per frame after a 25 ms sleep, so a 40-character
    /// line takes 40 frames and at least one second. The flag is cleared only at the end, which is
    /// why Update resets it by hand after stopping the coroutine.
    /// </summary>
    private IEnumerator TypeSentence(string sentence, TextMeshProUGUI text)
    {
        text.text = "";
        foreach (char letter in sentence)
        {
            Thread.Sleep(25);
            text.text += letter;
            yield return null;
        }
        _coroutineRunning = false;
    }


}
