/*
 * Each test runs against a fresh host run: the constructor sends console output to a StringWriter
 * and calls Program.Start, and the tests read printed lines such as "Sound: Quack" from it. Play
 * passes host commands to Program.Command in order. InPond, Teleport and Clog build on Play to set
 * up a position or a clogged machine without walking there. The assembly attribute turns off
 * parallel runs, since Console.SetOut and the Engine's static lists are shared by the whole
 * process.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new run in the host, plays a job with the host's commands and checks what the
/// player would see.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Assertions search this text for printed lines such as "Sound: Deny" or "Outside Bounds!".
    /// </summary>
    private readonly StringWriter _output = new();

    public GameTests()
    {
        // Console.SetOut is process-wide; xUnit builds a new instance for every test, so each test
        // replaces the writer here.
        Console.SetOut(_output);
        Program.Start();
    }

    /// <summary>
    /// Looked up at each use rather than stored, so it follows a reload of the scene.
    /// </summary>
    private static PlayerController Player => Program.Find<PlayerController>();
    private static Progress Progress => Scenes.Progress;
    private static InputAction Action(InputActionReference reference) => reference.action;
    private static GameObject Find(string name) => Program.Find(name);
    private static Vector3 At(string name) => Find(name).transform.position;

    private static void Play(params string[] commands)
    {
        foreach (string command in commands) Program.Command(command);
    }

    /// <summary>The pond with the game's input on, as after a dive, and the duck put at (x, z).</summary>
    private static void InPond(float x, float z)
    {
        Play("click Play");
        // Enables the game's map directly instead of unlocking the actions one by one through the
        // tutorial steps.
        Program.Find<InputActionManager>().SetGameActionMap(true);
        Teleport(x, z);
    }

    private static void Teleport(float x, float z)
    {
        // Height is always set to 0. The short wait gives the engine frames in which trigger
        // messages for the new spot can go out before the next command.
        Player.transform.position = new Vector3(x, 0, z);
        Play("wait 0.02");
    }

    /// <summary>Carries the five branches beside the machine into it.</summary>
    private static void Clog(int machine)
    {
        // Machine 1 gives z 44, machine 3 gives z 64. Each of the five rounds takes at x 6,
        // carries to x 9 and waits 0.6.
        float z = 34 + 10 * machine;
        for (int i = 0; i < 5; i++)
        {
            Teleport(6, z);
            Play("take");
            Teleport(9, z);
            Play("wait 0.6");
        }
    }

    /// <summary>
    /// Goop is found by its clone name, so machine 1's blobs are named "Goop 1(Clone)".
    /// </summary>
    private static GameObject[] Blobs(int machine) => Engine.objects.Where(o => o.name == $"Goop {machine}(Clone)").ToArray();

    [Fact]
    public void StartMenuHoverSoundsPlayLoadsThePondAndQuitStops()
    {
        Play("hover Play");
        // Exactly one printed line is expected to carry the hover sound.
        Assert.Single(_output.ToString().Split('\n'), line => line.Contains("Sound: Play hover"));
        Play("click Quit");
        Assert.Contains("Quit", _output.ToString());
        Assert.True(Engine.Quit);
        // A second Start gives a fresh run after Quit, so Play can then load the pond scene.
        Program.Start();
        Play("click Play");
        Assert.Equal("Environment", Engine.Scene);
    }

    [Fact]
    public void MovingTurnsAtTurnSpeedAndGoesAlongTheFacing()
    {
        // Stick (1, 0) for 0.1: the facing is expected to have turned 36 degrees toward +x, and
        // the position to lie 0.39 to 0.4 from the origin at a bearing between 7 and 22 degrees,
        // since the duck moves while it turns.
        Play("click Play", "move 1 0 0.1");
        Vector3 facing = Player.transform.forward;
        Assert.Equal(36, MathF.Atan2(facing.x, facing.z) * 180 / MathF.PI, 2);
        Vector3 moved = Player.transform.position;
        Assert.InRange(moved.magnitude, 0.39f, 0.4f);
        Assert.InRange(MathF.Atan2(moved.x, moved.z) * 180 / MathF.PI, 7, 22);
    }

    [Fact]
    public void CameraFollowsOnXAndZKeepingHeightAndOffset()
    {
        Play("click Play", "move 1 1 1");
        Vector3 duck = Player.transform.position;
        // Expected camera: the duck's x, height 10, and 10 behind on z.
        Assert.Equal(new Vector3(duck.x, 10, duck.z - 10), At("Main Camera"));
    }

    [Fact]
    public void TouchedDucklingsAreFoundCountedAndFollowTheTrail()
    {
        Play("click Play", "move 0 1 1.5");
        Assert.Equal(10, Player.Ducklings.Count);
        Assert.Equal(10, Progress.AmountDucklingsFound);
        Assert.All(Progress.AllDucklings, d => Assert.True(d.Found));
        float before = At("Duckling 1").z;
        Play("move 0 1 2");
        // The first duckling is expected to follow more than 2 forward and stay on x 0.
        Assert.True(At("Duckling 1").z > before + 2);
        Assert.Equal(0, At("Duckling 1").x, 3);
        Assert.DoesNotContain("Exception", _output.ToString());
        Teleport(5, 0);
        // Touching an already found duckling again must leave the count at 10.
        Teleport(At("Duckling 5").x, At("Duckling 5").z);
        Assert.Equal(10, Player.Ducklings.Count);
    }

    [Fact]
    public void TakeCarriesToTheTakePointAndTakeAgainDropsAtTheObjectsHeight()
    {
        InPond(0, 12.5f);
        Assert.True(Find("Rock highlight").activeSelf);
        Play("take");
        Assert.Equal(At("Take point"), At("Rock"));
        Assert.False(Find("Rock highlight").activeSelf);
        Play("move 1 0 0.5");
        Assert.Equal(At("Take point"), At("Rock"));
        // The second take is expected to unparent the rock and set it down at y 0 while the take
        // point stays at 0.5.
        Play("take");
        Assert.Null(Find("Rock").transform.parent);
        Assert.Equal(0, At("Rock").y);
        Assert.Equal(0.5f, At("Take point").y);
    }

    [Fact]
    public void EatingCountsBranchesAndTrashUnlocksSoapAndDeniesTheInedible()
    {
        // Three spots on row z 28 are visited; the asserts expect one branch and one piece of
        // trash eaten and the soap achievement done.
        InPond(-2, 28);
        Play("take", "eat");
        Teleport(-4, 28);
        Play("take", "eat");
        Teleport(2, 28);
        Play("take", "eat");
        Assert.Equal(1, Progress.EatenSticks);
        Assert.Equal(1, Progress.EatenTrash);
        Assert.True(Progress.Ach_EatSoap.Done);
        Assert.Null(Find("Branch 1"));
        Teleport(0, 12.5f);
        // The rock is not edible: a deny sound and the rock still in the scene are expected.
        Play("eat");
        Assert.Contains("Sound: Deny", _output.ToString());
        Assert.NotNull(Find("Rock"));
    }

    [Fact]
    public void DiveInTheKeyAreaGivesTheKeyAfterASecondWithInputOffForTwo()
    {
        InPond(0, 16.5f);
        // Traced: the key is still loose 0.3 after the dive, on the take point by 0.9 with
        // movement off, and movement is back on by 1.6.
        Play("dive", "wait 0.3");
        Assert.Null(Find("Key").transform.parent);
        Play("wait 0.6");
        Assert.Equal(Find("Take point").transform, Find("Key").transform.parent);
        Assert.False(Action(Scenes.Actions.P_Movement).enabled);
        Play("wait 0.7");
        Assert.True(Action(Scenes.Actions.P_Movement).enabled);
        Play("eat");
        Assert.True(Progress.Ach_EatKey.Done);
    }

    [Fact]
    public void QuackSendsTheDucksPositionAndPlaysTheSound()
    {
        InPond(3, 40);
        Vector3? heard = null;
        Action<Vector3> listener = position => heard = position;
        PlayerController.QuackEvent += listener;
        Play("quack");
        // The event is static, so the listener is removed to keep it out of later tests.
        PlayerController.QuackEvent -= listener;
        Assert.Equal(new Vector3(3, 0, 40), heard);
        Assert.Contains("Sound: Quack", _output.ToString());
    }

    [Fact]
    public void BranchesClogTheMachineAndTheFifthStopsTheGoopOnce()
    {
        InPond(0, 0);
        // No blob is expected by 4.3 and one by 4.7.
        Play("wait 4.3");
        Assert.Empty(Blobs(1));
        Play("wait 0.4");
        Assert.Single(Blobs(1));
        Clog(1);
        Play("take");
        // The first five objects named Clog point in scene order; each must hold a kinematic
        // branch parented to it at its exact position.
        Transform[] clogPoints = Engine.objects.Where(o => o.name == "Clog point").Take(5).Select(o => o.transform).ToArray();
        Assert.All(clogPoints, point => Assert.Contains(Engine.objects, o => o.name == "Branch" && o.transform.parent == point
            && o.transform.position == point.position && o.GetComponent<Rigidbody>().isKinematic));
        Assert.Equal(1, Progress.ProgressCount);
        Assert.Equal("Red light", Find("Bulb").GetComponent<MeshRenderer>().material.name);
        Assert.Equal("Red light", Find("Robot light").GetComponent<MeshRenderer>().material.name);
        Assert.Single(Blobs(1));
        // Thirty more seconds must bring no new blob, and the success sound must have played only
        // once.
        Play("wait 30");
        Assert.Single(Blobs(1));
        Assert.Single(_output.ToString().Split('\n'), line => line.Contains("Sound: Success"));
    }

    [Fact]
    public void SoapCarriedIntoGoopCleansItAndTheLastAfterClogging()
    {
        InPond(0, 0);
        Play("wait 5.5");
        Clog(1);
        Teleport(2, 28);
        Play("take");
        foreach (GameObject blob in Blobs(1))
        {
            Assert.False(Progress.Ach_CleanedGoop.Done);
            // Stands 0.8 short of the blob on z while carrying the soap; the blob is expected to
            // be gone, and the achievement only after the last one.
            Teleport(blob.transform.position.x, blob.transform.position.z - 0.8f);
            Assert.True(blob == null);
        }
        Assert.Contains("Sound: Clean", _output.ToString());
        Assert.True(Progress.Ach_CleanedGoop.Done);
    }

    [Fact]
    public void EatingAllTrashAndFiveBranchesUnlockEachOnceAndPlayTimeCounts()
    {
        InPond(0, 0);
        // Five rows at z 28, 30, 32, 34 and 36, at x -4 and -2: ten take-and-eat rounds.
        for (int i = 0; i < 5; i++)
            foreach (float x in new[] { -4f, -2f })
            {
                Teleport(x, 28 + 2 * i);
                Play("take", "eat");
            }
        Assert.True(Progress.Ach_EatAllTrash.Done);
        Assert.True(Progress.Ach_Eat5Sticks.Done);
        Teleport(6, 44);
        // A branch left beside machine 1 is eaten after both achievements; the count staying at 2
        // shows neither unlocks twice.
        Play("take", "eat");
        Assert.Equal(2, Progress.AchievementsCollected);
        Assert.InRange(Progress.PlayTime, 11, 12);
    }

    [Fact]
    public void MamaDuckAppearsAtProgressThreeAndTouchingHerStartsTheEnding()
    {
        Play("click Play", "move 0 1 1.5");
        Program.Find<InputActionManager>().SetGameActionMap(true);
        for (int machine = 1; machine <= 3; machine++) Clog(machine);
        Assert.True(Find("Mama Duck visual").activeSelf);
        Assert.True(Find("Indicator").activeSelf);
        Assert.Contains("Sound: Mama quack", _output.ToString());
        // Moving onto the mother duck is expected to turn movement off and unlock the short-take
        // and three-ducks achievements.
        Teleport(0, 47);
        Assert.False(Action(Scenes.Actions.P_Movement).enabled);
        Assert.True(Progress.Ach_TakeShort.Done);
        Assert.True(Progress.Ach_Collect3Ducks.Done);
        Assert.Equal(10, Progress.AmountDucklingsFound);
        Assert.True(Find("Ending").activeSelf);

        // A second run clogs the three machines without finding ducklings: the ending still shows,
        // but the ducklings achievement must stay locked.
        Program.Start();
        InPond(0, 0);
        for (int machine = 1; machine <= 3; machine++) Clog(machine);
        Teleport(0, 47);
        Assert.True(Find("Ending").activeSelf);
        Assert.False(Progress.Ach_Collect3Ducks.Done);
    }

    [Fact]
    public void TutorialUnlocksActionsInOrderAndTheExplosionResetsTheDucklings()
    {
        Play("click Play");
        InputAction take = Action(Scenes.Actions.P_Take), dive = Action(Scenes.Actions.P_Dive);
        InputAction eat = Action(Scenes.Actions.P_Eat), quack = Action(Scenes.Actions.P_Quack);
        // At the start of the pond, none of the four actions is enabled.
        Assert.False(take.enabled || dive.enabled || eat.enabled || quack.enabled);
        Play("move 0 1 1.5");
        TextMeshProUGUI text = Program.Find<TextMeshProUGUI>();
        Assert.True(take.enabled);
        Assert.NotEqual("You found my ducklings!", text.text);
        Teleport(0, 10);
        Play("any");
        Assert.Equal("Take the rock, then dive.", text.text);
        Assert.True(Find("Dialogue box").activeSelf);
        Play("any");
        Assert.False(Find("Dialogue box").activeSelf);
        // A take while the dialogue is just closed is not expected to unlock dive; the second take
        // is.
        Play("move 0 1 0.5", "take");
        Assert.False(dive.enabled);
        Play("take");
        Assert.True(dive.enabled && !eat.enabled);
        Play("move 0 1 0.8", "dive");
        Assert.True(eat.enabled && !quack.enabled);
        // After eating, quacking and walking on, the last key press is expected to reset all ten
        // ducklings: none found, the trail empty, all ten active in the scene again.
        Play("wait 2", "eat", "quack", "move 0 1 1.6", "wait 1", "any");
        Assert.False(Find("Duckling 1").activeSelf);
        Assert.Equal(0, Progress.AmountDucklingsFound);
        Assert.Empty(Player.Ducklings);
        Assert.Equal(10, Engine.objects.Count(o => o.name.StartsWith("Duckling") && o.activeSelf));
        Assert.Equal("Boom! Clog the machines!", text.text);
    }

    [Fact]
    public void EscapeLoadsTheStartMenu()
    {
        Play("click Play", "esc");
        Assert.Equal("StartMenu", Engine.Scene);
    }

    [Fact]
    public void MachineCapsItsLiveGoopAndABlobStopsOutsideItsBounds()
    {
        InPond(0, 0);
        Play("wait 6");
        Vector3 blob = Assert.Single(Blobs(1)).transform.position;
        Play("wait 0.5");
        // The blob is expected to have stopped: the same position half a second later, and the
        // bounds message printed.
        Assert.Equal(blob, Assert.Single(Blobs(1)).transform.position);
        Assert.Contains("Outside Bounds!", _output.ToString());
        // After 20 more seconds, a second blob but no more.
        Play("wait 20");
        Assert.Equal(2, Blobs(1).Length);
    }

    [Fact]
    public void TakeDoesNothingInTheKeyAreaOrWithADiveAndOnlyBranchesClog()
    {
        InPond(2, 28);
        // Take then dive at the soap: the dive must not turn movement off, and at machine 1 the
        // duck carries nothing, the soap has no parent and progress stays 0.
        Play("take", "dive");
        Assert.True(Action(Scenes.Actions.P_Movement).enabled);
        Teleport(9, 44);
        Assert.False(Player._carrying);
        Assert.Null(Find("Soap").transform.parent);
        Assert.Equal(0, Progress.ProgressCount);
        Teleport(0, 16.5f);
        // Take in the key area must not pick up the key.
        Play("take");
        Assert.Null(Find("Key").transform.parent);
        Teleport(0, 12.5f);
        Play("take");
        Assert.True(Player._carrying);
        Teleport(0, 16.5f);
        // The rock, carried through the key area, must still drop on take once the duck is outside
        // it.
        Teleport(0, 14.5f);
        Play("take");
        Assert.Null(Find("Rock").transform.parent);
    }
}
