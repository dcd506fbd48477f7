// Stand-in for UnityEngine.Rendering (the engine is not rebuilt).
namespace UnityEngine.Rendering;

/// <summary>
/// Only Off and On exist here; Unity also has TwoSided and ShadowsOnly.
/// </summary>
public enum ShadowCastingMode { Off, On }
