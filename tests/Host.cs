using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Launches the example's scene as a fresh process would: every static of the game and of the Unity
/// stand-in is reset first, and the data folder is new unless a test relaunches on the same one.
/// </summary>
public static class Host
{
    static Dictionary<FieldInfo, object> initial;

    public static Main Launch(string dataFolder = null)
    {
        var fields = new[] { typeof(Main), typeof(GameObject) }.SelectMany(t => t.Assembly.GetTypes())
            .Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral).ToList();
        // The values before any game code ran; a static reset in .NET cannot run a type's initializer again.
        if (initial == null) initial = fields.ToDictionary(f => f, f => f.GetValue(null));
        foreach (var field in fields)
        {
            object value = initial[field];
            if (field.IsInitOnly) value?.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(field.GetValue(null), null);
            else field.SetValue(null, value == null || value is string || value.GetType().IsValueType ? value : Activator.CreateInstance(value.GetType()));
        }
        Application.persistentDataPath = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        return Scene.Build();
    }

    /// <summary>A launch, then the entrance tap and the main menu's Play at the given stage, until the first wave stands.</summary>
    public static Main Match(int stage = 1)
    {
        Main main = Launch();
        BrataRen.ALDATIA.PlayerUtils.GetGame().player.stageLevel = stage;
        Do("click EntranceImage");
        if (stage > 1) Do("click playButton");
        Do("wait 1");
        return main;
    }

    public static void Set(object owner, string field, object value)
    {
        owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);
    }

    public static T Get<T>(object owner, string field)
    {
        return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    /// <summary>A player at stage 3 on the main menu.</summary>
    public static Main Menu()
    {
        Main main = Launch();
        BrataRen.ALDATIA.PlayerUtils.GetGame().player.stageLevel = 3;
        Do("click EntranceImage");
        return main;
    }

    public static Entitas.Pool Pool { get { return Entitas.Pools.sharedInstance.game; } }

    /// <summary>Runs one of the example's host commands, such as "tap 0 0" or "wait 11".</summary>
    public static void Do(string command)
    {
        Program.Run(command.Split(' '));
    }
}
