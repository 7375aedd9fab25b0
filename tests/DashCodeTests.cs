/*
 * Drives RandomDashCode through the stub level. Each test places codes from map values, feeds
 * dashes to the player and compares the text that the stub Audio and Commands write to standard
 * output. The constructor redirects that output into a buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Celeste;
using Celeste.Mod.RankedLobby.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using Xunit;

namespace RankedLobby.Tests;

public class DashCodeTests {
    private const string Tone = "event:/game/06_reflection/supersecret_dashflavour dash_direction=";
    private readonly Level _level = new() { Session = new() };
    private readonly Player _player = new(Vector2.Zero);
    private readonly StringWriter _out = new();

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with an empty session and
    /// buffer; Engine.Scene is static and is set to this test's level.
    /// </summary>
    public DashCodeTests() {
        _level.Add(_player);
        Engine.Scene = _level;
        Console.SetOut(_out);
    }

    private RandomDashCode Place(Dictionary<string, object> values, int id = 1) {
        RandomDashCode code = new(new EntityData { Values = values }, Vector2.Zero, new EntityID("a-00", id));
        _level.Add(code);
        return code;
    }

    /// <summary>
    /// Takes x,y pairs, so an odd count throws on the last read; clearing the buffer first leaves
    /// only this call's output.
    /// </summary>
    private string Dash(params int[] xy) {
        _out.GetStringBuilder().Clear();
        for (int i = 0; i < xy.Length; i += 2)
            _player.Dash(new Vector2(xy[i], xy[i + 1]));
        return _out.ToString();
    }

    [Fact]
    public void SolvingPlaysATonePerStepThenConfetti() {
        Place(new() { ["code"] = "u, r,,DL" });
        // Lowercase letters, spaces and an empty entry are expected to parse as U, R, DL; the last
        // check shows a solved code stays silent.
        Assert.Equal($"{Tone}3\n{Tone}5\n{Tone}8\n{SFX.game_07_summit_checkpoint_confetti}\n", Dash(0, -1, 1, 0, -1, 1));
        Assert.True(_level.Session.GetFlag("dash_code_solved"));
        Assert.Equal("", Dash(0, -1));
    }

    [Fact]
    public void WindowRestartsAttemptsAndIgnoresWrongDashes() {
        Place(new() { ["code"] = "U,R,D", ["flag"] = "door" });
        // A wrong first dash and a zero dash give no output.
        Assert.Equal("", Dash(-1, 0, 0, 0));
        // U, U, R, D solves U,R,D, because the second U restarts the attempt.
        Assert.Equal($"{Tone}3\n{Tone}3\n{Tone}5\n{Tone}7\n{SFX.game_07_summit_checkpoint_confetti}\n", Dash(0, -1, 0, -1, 1, 0, 0, 1));
        Assert.True(_level.Session.GetFlag("door"));
        Place(new() { ["code"] = "U", ["sounds"] = "false" }, 2);
        Assert.Equal($"{SFX.game_07_summit_checkpoint_confetti}\n", Dash(0, -1));
        Assert.True(_level.Session.GetFlag("dash_code_solved"));
    }

    [Fact]
    public void RandomCodeIsKeptForTheSession() {
        string[] code = Place(new() { ["length"] = "3" }).Code;
        Assert.Equal(3, code.Length);
        Assert.All(code, d => Assert.Contains(d, new[] { "U", "UR", "R", "DR", "D", "DL", "L", "UL" }));
        Assert.Equal(code, Place(new() { ["length"] = "3" }).Code);
        // A length of 0 still gives one direction.
        Assert.Single(Place(new() { ["length"] = "0" }, 2).Code);
    }

    [Fact]
    public void CommandPrintsTheCodesInTheRoom() {
        Engine.Commands.ExecuteCommand("rankedlobby_dashcode");
        Assert.Equal("no dash code in this room\n", _out.ToString());
        Place(new() { ["code"] = "U,R,DL", ["flag"] = "door" });
        Place(new() { ["code"] = "D" }, 2);
        Dash(0, -1, 1, 0, -1, 1);
        _out.GetStringBuilder().Clear();
        Engine.Commands.ExecuteCommand("rankedlobby_dashcode");
        Assert.Equal("door: U, R, DL (solved)\ndash_code_solved: D\n", _out.ToString());
    }
}
