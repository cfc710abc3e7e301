using System;

namespace Melvezo
{
    /// <summary>
    /// A query field filled in by the handler that answers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class QueryReplyAttribute : Attribute
    {
    }

    /// <summary>
    /// A request field filled in by the handler before it replies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ReplyAttribute : Attribute
    {
    }

    /// <summary>
    /// A field carried both ways, with the request and back with its reply.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RequestReplyAttribute : Attribute
    {
    }

    /// <summary>
    /// Bound by GameSystem.Inject to the object at Path: "./" is the component's own object,
    /// "./A/B" a path below it, anything else a path from a scene root. A GameObject field takes
    /// the object, any component field the component of its type on it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SceneObjectAttribute : Attribute
    {
        public string Path;

        public SceneObjectAttribute(string path)
        {
            Path = path;
        }
    }

    /// <summary>
    /// Bound by GameSystem.Inject to the registered module of the field's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectionAttribute : Attribute
    {
    }

    /// <summary>
    /// The prefab (a Resources path) a class is shown with, and the name its instance gets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PrefabAttribute : Attribute
    {
        public string Path;
        public string Name;
        public string Parent;

        public PrefabAttribute(string path, string name, string parent = null)
        {
            Path = path;
            Name = name;
            Parent = parent;
        }
    }

    /// <summary>
    /// A class holding developer variables, catalogued by the assembly catalog.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DevVariableGroupAttribute : Attribute
    {
    }

    /// <summary>
    /// A class catalogued to be set up when the program loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterOnLoadAttribute : Attribute
    {
        public bool DontLoadOnPlayMode { get; set; }
    }
}
