// Stand-in for BepInEx (the plugin loader is not rebuilt): the plugin attribute and base class.
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx;

public class BepInPlugin : Attribute
{
    public string Name { get; }

    /// <summary>
    /// GUID and Version are dropped here, unlike BepInEx, which keeps both.
    /// </summary>
    public BepInPlugin(string GUID, string Name, string Version) => this.Name = Name;
}

public class BaseUnityPlugin : MonoBehaviour
{
    protected ManualLogSource Logger { get; }

    protected BaseUnityPlugin() => Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
}
