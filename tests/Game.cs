using System;
using System.IO;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is one static world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Opens the example's scenes in the stand-in's player and drives them with its commands, keeping
/// what the game prints.
/// </summary>
static class Game
{
    static Game() => Scenes.Register();

    /// <summary>Loads the scene afresh (kept objects included), runs its first frame, then the commands.</summary>
    public static string Open(string scene, params string[] commands) => Capture(() =>
    {
        Player.Load(scene);
        foreach (string command in commands) Player.Execute(command);
    });

    public static string Do(params string[] commands) => Capture(() =>
    {
        foreach (string command in commands) Player.Execute(command);
    });

    static string Capture(Action action)
    {
        TextWriter original = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(original); }
        return output.ToString();
    }

    /// <summary>Runs frames until the condition holds, at most the given seconds; returns what was printed.</summary>
    public static string WaitUntil(Func<bool> condition, float seconds = 5f)
    {
        string log = "";
        for (int i = 0; i < seconds / 0.02f && !condition(); i++) log += Do("wait 0.02");
        Assert.True(condition(), "condition not reached in time");
        return log;
    }

    public static VisualElement Ui(Component owner) => owner.GetComponent<UIDocument>().rootVisualElement;

    public static T Q<T>(Component owner, string name) where T : VisualElement => Ui(owner).Q<T>(name);

    static GameObject crateTemplate;

    /// <summary>Stops the crane, so that only the test's own crates fall.</summary>
    public static void StopCrane()
    {
        CranesSpawner crane = Object.FindAnyObjectByType<CranesSpawner>();
        crateTemplate = crane.boxTemplates[0];
        crane.gameObject.SetActive(false);
    }

    public static float ColumnX(int col) => GridManager.Instance.startX + col * GridManager.Instance.cellSize + GridManager.Instance.cellSize / 2f;

    /// <summary>A crate from the stopped crane's first template, let go at the centre of the top row over the column.</summary>
    public static FallingBox Drop(int col)
    {
        Vector3 top = new Vector3(ColumnX(col), GridManager.Instance.cellSize * 14.5f, 0);
        return Object.Instantiate(crateTemplate, top, Quaternion.identity).GetComponent<FallingBox>();
    }

    /// <summary>A plain object in a grid cell, set without a line check.</summary>
    public static GameObject Fill(int col, int row)
    {
        GameObject box = new GameObject($"Box{col}_{row}");
        GridManager.Instance.SetBoxAt(col, row, box);
        return box;
    }
}
