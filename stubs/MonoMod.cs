// Stand-in for MonoMod.RuntimeDetour (not served here): a Hook that hands the detour to Lib.Harmony.
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour;

/// <summary>
/// Unlike MonoMod, whose Hook applies on construction by default, this one waits for Apply.
/// </summary>
public class Hook(MethodBase from, Delegate to)
{
    static readonly Harmony harmony = new("MonoMod.RuntimeDetour");
    static readonly Dictionary<MethodBase, Hook> applied = new();
    bool inOrig;

    public void Apply()
    {
        applied[from] = this;
        harmony.Patch(from, new HarmonyMethod(typeof(Hook), nameof(Prefix)));
    }

    public void Undo()
    {
        harmony.Unpatch(from, HarmonyPatchType.Prefix, harmony.Id);
        applied.Remove(from);
    }

    static bool Prefix(object __instance, MethodBase __originalMethod) => applied[__originalMethod].Run(__instance);

    // Runs `to` in place of the original, with `orig` letting the original through.
    bool Run(object self)
    {
        if (inOrig) return true;
        to.DynamicInvoke(new Action<object>(Orig), self);
        return false;
    }

    void Orig(object self)
    {
        inOrig = true;
        try { from.Invoke(self, null); }
        finally { inOrig = false; }
    }
}
