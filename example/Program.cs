// Does the host's part, as the game and its loader would: loads the module, places a RandomDashCode in
// room a-00 for each argument ("key=value ..." map data), then reads lines: "dash X Y", "reload" (the
// room anew, same session) or a debug console command.
using System;
using Celeste;
using Celeste.Mod.RankedLobby;
using Celeste.Mod.RankedLobby.Entities;
using Microsoft.Xna.Framework;
using Monocle;

new RankedLobbyModule().Load();
Level level = new() { Session = new() };
Player player = new(Vector2.Zero);
level.Add(player);
Engine.Scene = level;
PlaceRoom();
while (Console.ReadLine() is string line) {
    if (line.Split(' ', StringSplitOptions.RemoveEmptyEntries) is ["dash", string x, string y])
        player.Dash(new Vector2(float.Parse(x), float.Parse(y)));
    else if (line == "reload")
        PlaceRoom();
    else
        Engine.Commands.ExecuteCommand(line);
}

void PlaceRoom() {
    level.Entities.RemoveAll(e => e is RandomDashCode);
    for (int i = 0; i < args.Length; i++) {
        EntityData data = new();
        foreach (string pair in args[i].Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
            string[] kv = pair.Split('=', 2);
            data.Values[kv[0]] = kv[1];
        }
        level.Add(new RandomDashCode(data, Vector2.Zero, new EntityID("a-00", i + 1)));
    }
}
