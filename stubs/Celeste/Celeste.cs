// Stand-in for the game, its engine and its loader: only what the mod calls, doing the plain work.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste;

public class Level : Scene {
    public Session Session;
    public DisplacementRenderer Displacement = new();
}

public class Session {
    private readonly HashSet<string> _flags = [];

    public bool GetFlag(string flag) => _flags.Contains(flag);
    public void SetFlag(string flag) => _flags.Add(flag);
}

public class EntityData {
    public Vector2 Position;
    public Dictionary<string, object> Values = [];

    public string Attr(string key, string defaultValue) => Get(key, defaultValue);
    public int Int(string key, int defaultValue) => Get(key, defaultValue);
    public bool Bool(string key, bool defaultValue) => Get(key, defaultValue);

    private T Get<T>(string key, T defaultValue)
        => Values.TryGetValue(key, out object value) ? (T)Convert.ChangeType(value, typeof(T)) : defaultValue;
}

public struct EntityID(string level, int id) {
    public string Level = level;
    public int ID = id;
}

public class DashListener : Component {
    public Action<Vector2> OnDash;
}

public class Player(Vector2 position) : Entity(position) {
    // Y negative is up, as in the game.
    public void Dash(Vector2 direction) {
        foreach (DashListener listener in Scene.Entities.SelectMany(e => e.Components).OfType<DashListener>().ToList())
            listener.OnDash?.Invoke(direction);
    }
}

// Stands in for the sound device: each event is written to standard output.
public static class Audio {
    public static void Play(string path, Vector2 position) => Console.WriteLine(path);

    public static void Play(string path, Vector2 position, string param, float value)
        => Console.WriteLine($"{path} {param}={value}");
}

public static class SFX {
    public const string game_07_summit_checkpoint_confetti = "event:/game/07_summit/checkpoint_confetti";
}

public class SummitCheckpoint {
    /// <summary>
    /// Draws nothing here, unlike the game, where it shows a confetti burst.
    /// </summary>
    public class ConfettiRenderer(Vector2 position) : Entity(position) {
    }
}

public class DisplacementRenderer {
    /// <summary>
    /// Does nothing in this stub, while the game adds a screen distortion burst there.
    /// </summary>
    public void AddBurst(Vector2 position, float duration, float radiusFrom, float radiusTo, float alpha) {
    }
}
