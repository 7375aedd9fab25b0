// Stand-in for the game, its engine and its loader: only what the mod calls, doing the plain work.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;

namespace Monocle;

public class Component {
}

public class Entity(Vector2 position) {
    internal readonly List<Component> Components = [];
    public Vector2 Position = position;
    public Vector2 Center => Position;
    public Scene Scene { get; private set; }

    public void Add(Component component) => Components.Add(component);
    public virtual void Added(Scene scene) => Scene = scene;
    public T SceneAs<T>() where T : Scene => Scene as T;
}

public class Scene {
    public EntityList Entities { get; } = [];
    public Tracker Tracker { get; }

    public Scene() => Tracker = new(Entities);

    /// <summary>
    /// Adds the entity and calls Added at once, while Monocle queues it until the scene next
    /// updates its lists.
    /// </summary>
    public void Add(Entity entity) {
        Entities.Add(entity);
        entity.Added(this);
    }
}

public class EntityList : List<Entity> {
    public List<T> FindAll<T>() where T : Entity => this.OfType<T>().ToList();
}

public class Tracker(EntityList entities) {
    /// <summary>
    /// Finds any entity type here, while Monocle's tracker only finds types marked as tracked.
    /// </summary>
    public T GetEntity<T>() where T : Entity => entities.OfType<T>().FirstOrDefault();
}

public static class Engine {
    public static Scene Scene { get; set; }
    public static Commands Commands { get; } = new();
}

public class Commands {
    public void Log(object obj) => Console.WriteLine(obj);

    // Runs the static method whose [Command] has this name, in the loaded assemblies that build on this one.
    public void ExecuteCommand(string name) {
        string host = typeof(Commands).Assembly.GetName().Name;
        MethodInfo method = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == host)).SelectMany(a => a.GetTypes())
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .FirstOrDefault(m => m.GetCustomAttribute<CommandAttribute>()?.Name == name);
        if (method == null)
            Log($"Command '{name}' not found");
        else
            method.Invoke(null, null);
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class CommandAttribute(string name, string help) : Attribute {
    public string Name = name, Help = help;
}
