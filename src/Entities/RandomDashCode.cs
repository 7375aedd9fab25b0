/*
 * A map entity watches the player's dashes for a direction sequence, which is either fixed in the
 * map data or drawn at random and cached per session. A DashListener passes each dash to OnDash,
 * which keeps a sliding window of recent inputs and measures how far they match the start of the
 * code. Each step of progress plays a tone, and a full match sets the flag and shows confetti.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.RankedLobby.Entities;

[CustomEntity("RankedLobby/RandomDashCode")]
public class RandomDashCode : Entity {
    private readonly string _sessionKey;
    private readonly int _length;
    private readonly string _fixedCode;
    private readonly bool _sounds;
    private readonly List<string> _inputs = [];

    public string Flag { get; }
    public string[] Code { get; private set; } = [];

    private static readonly string[] AllDirections = ["U", "UR", "R", "DR", "D", "DL", "L", "UL"];
    private static readonly Random Rng = new();
    /// <summary>
    /// Keyed weakly by Session, so cached codes go away with the session; the inner dictionary maps
    /// the level:id key to a comma-joined code.
    /// </summary>
    private static readonly ConditionalWeakTable<Session, Dictionary<string, string>> Codes = new();

    public RandomDashCode(EntityData data, Vector2 offset, EntityID id) : base(data.Position + offset) {
        _sessionKey = $"{id.Level}:{id.ID}";
        _length = Math.Max(1, data.Int("length", 4));
        _fixedCode = data.Attr("code", "");
        _sounds = data.Bool("sounds", true);
        Flag = data.Attr("flag", "dash_code_solved");
        Add(new DashListener { OnDash = OnDash });
    }

    public override void Added(Scene scene) {
        base.Added(scene);
        // The code is built here rather than in the constructor because it needs the Level's
        // session.
        Code = LoadOrCreateCode();
    }

    private string[] LoadOrCreateCode() {
        // A non-blank fixed code always wins over both the length setting and the cache.
        if (!string.IsNullOrWhiteSpace(_fixedCode))
            return Parse(_fixedCode);

        Dictionary<string, string> cache = Codes.GetOrCreateValue(SceneAs<Level>().Session);
        if (cache.TryGetValue(_sessionKey, out string stored))
            return Parse(stored);

        string[] code = Enumerable.Range(0, _length)
            .Select(_ => AllDirections[Rng.Next(AllDirections.Length)])
            .ToArray();
        cache[_sessionKey] = string.Join(",", code);
        return code;
    }

    private static string[] Parse(string code)
        => code.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
        .Select(s => s.ToUpperInvariant())
        .ToArray();

    private bool Solved => SceneAs<Level>().Session.GetFlag(Flag);

    private void OnDash(Vector2 dir) {
        if (Code.Length == 0 || Solved)
            return;

        // Diagonals join the vertical and horizontal letters, so dir (1,-1) gives "UR"; a zero
        // vector gives "" and is ignored.
        string input = (dir.Y < 0 ? "U" : dir.Y > 0 ? "D" : "") +
            (dir.X < 0 ? "L" : dir.X > 0 ? "R" : "");
        if (input.Length == 0)
            return;

        _inputs.Add(input);
        // The window holds at most Code.Length inputs and drops the oldest.
        if (_inputs.Count > Code.Length) {
            _inputs.RemoveAt(0);
        }

        int matched = Progress();
        if (matched == 0) {
            return;
        }

        if (_sounds) {
            Player p = Scene.Tracker.GetEntity<Player>();
            Audio.Play("event:/game/06_reflection/supersecret_dashflavour", p?.Position ?? Position,
                "dash_direction", SoundIndex(input));
        }

        if (matched == Code.Length) {
            Solve();
        }
    }

    private int Progress() {
        // Tries the longest suffix first. With inputs U,U,R and code U,R,D, U,U,R fails and U,R
        // matches, so it returns 2 and a wrong dash can still start a new attempt.
        for (int len = _inputs.Count; len > 0; len--) {
            if (_inputs.Skip(_inputs.Count - len).SequenceEqual(Code.Take(len))) {
                return len;
            }
        }

        return 0;
    }

    /// <summary>
    /// Gives the value for the sound event's dash_direction parameter; any other string gives 0.
    /// </summary>
    private static float SoundIndex(string input) => input switch {
        "L" => 1,
        "UL" => 2,
        "U" => 3,
        "UR" => 4,
        "R" => 5,
        "DR" => 6,
        "D" => 7,
        "DL" => 8,
        _ => 0
    };

    private void Solve() {
        Level level = SceneAs<Level>();
        Vector2 at = level.Tracker.GetEntity<Player>()?.Center ?? Position;
        // Once the flag is set, Solved is true and later dashes return early.
        level.Session.SetFlag(Flag);
        level.Displacement.AddBurst(at, 0.5f, 4f, 24, 0.5f);
        level.Add(new SummitCheckpoint.ConfettiRenderer(at));
        Audio.Play(SFX.game_07_summit_checkpoint_confetti, at);
    }

    [Command("rankedlobby_dashcode", "print dashcode in current room")]
    private static void PrintCodes() {
        // Searches whatever scene is active, which may not be a level; a null scene gives an empty
        // list.
        List<RandomDashCode> codes = Engine.Scene?.Entities.FindAll<RandomDashCode>() ?? [];
        if (codes.Count == 0) {
            Engine.Commands.Log("no dash code in this room");
            return;
        }

        foreach (RandomDashCode code in codes) {
            Engine.Commands.Log($"{code.Flag}: {string.Join(", ", code.Code)}" +
                (code.Solved ? " (solved)" : ""));
        }
    }
}
