// Stand-in for the game, its engine and its loader: only what the mod calls, doing the plain work.
namespace Celeste.Mod;

public abstract class EverestModule {
    public abstract void Load();
    public abstract void Unload();
}
