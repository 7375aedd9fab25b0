// Stand-in for the game, its engine and its loader: only what the mod calls, doing the plain work.
using System;

namespace Celeste.Mod.Entities;

[AttributeUsage(AttributeTargets.Class)]
public class CustomEntityAttribute(params string[] ids) : Attribute {
    public string[] IDs = ids;
}
