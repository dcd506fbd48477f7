// Stand-in for UnityEngine (the engine is not rebuilt): plain objects and components, no renderer.
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;

    // As Unity does for a new component or scriptable object.
    internal static void CallAwake(object target) =>
        target.GetType().GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(target, null);
}

public class GameObject : Object
{
    readonly List<Component> components = new();
    public readonly Transform transform;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new() { gameObject = this, name = name };
        components.Add(component);
        CallAwake(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>(bool includeInactive) =>
        components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
}

public class Component : Object
{
    public GameObject gameObject;
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();

    /// <summary>
    /// Only adds this transform to the new parent's list. Unity also takes it out of its old
    /// parent's children.
    /// </summary>
    public void SetParent(Transform parent) => parent.children.Add(this);
}

public class MonoBehaviour : Component { }

public class Renderer : Component { }

public class Mesh : Object { }

public class Sprite : Object { }

public class Shader : Object
{
    /// <summary>
    /// Any name gives a new shader here. Unity gives null for a shader it cannot find.
    /// </summary>
    public static Shader Find(string name) => new() { name = name };
}

public class Material : Object
{
    public Shader shader;
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject, new()
    {
        T instance = new();
        CallAwake(instance);
        return instance;
    }
}

// Reads the placeholder bundle: an asset path a line, each asset a blank object.
public class AssetBundle : Object
{
    readonly Dictionary<string, Object> assets = new(StringComparer.OrdinalIgnoreCase);

    public static AssetBundle LoadFromStream(Stream stream)
    {
        AssetBundle bundle = new();
        foreach (string path in new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            bundle.assets[path] = null;
        return bundle;
    }

    public T LoadAsset<T>(string name) where T : Object, new()
    {
        name = name.Replace('\\', '/');
        if (!assets.TryGetValue(name, out Object asset)) return null;
        return (T)(assets[name] = asset ?? new T { name = Path.GetFileNameWithoutExtension(name) });
    }
}
