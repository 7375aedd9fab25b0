/*
 * Registers the mod with Everest and keeps its single instance in Instance; Load and Unload do
 * nothing.
 */


namespace Celeste.Mod.RankedLobby;

public class RankedLobbyModule : EverestModule {
    public static RankedLobbyModule Instance { get; private set; }

    public RankedLobbyModule() {
        Instance = this;
    }

    public override void Load() {
    }

    public override void Unload() {
    }
}
