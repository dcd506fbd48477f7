// Stand-in for Risk of Rain 2's own code (the game is not rebuilt).
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2;

public class ResourceAvailability
{
    bool available;
    Action onAvailable;

    public void CallWhenAvailable(Action callback)
    {
        if (available) callback();
        else onAvailable += callback;
    }

    public void MakeAvailable()
    {
        available = true;
        onAvailable?.Invoke();
    }
}

public enum BodyIndex { None = -1 }

public static class BodyCatalog
{
    public static readonly ResourceAvailability availability = new();
    public static SkinDef[][] skins;
    static GameObject[] bodyPrefabs;

    public static GameObject FindBodyPrefab(string name) => Array.Find(bodyPrefabs, body => body.name == name);

    public static BodyIndex FindBodyIndex(GameObject prefab) => (BodyIndex)Array.IndexOf(bodyPrefabs, prefab);

    // The game's part: its bodies, their skins, then the catalog is available.
    public static void Init()
    {
        GameObject model = new("mdlLoader");
        foreach (string part in (string[])["LoaderMesh", "LoaderRobeMesh", "LoaderMechMesh"])
        {
            GameObject child = new(part);
            child.AddComponent<Renderer>();
            child.transform.SetParent(model.transform);
        }
        model.AddComponent<ModelSkinController>().skins = [new() { name = "skinLoaderDefault", nameToken = "LOADER_SKIN_DEFAULT_NAME", rendererInfos = [], meshReplacements = [] }];
        GameObject body = new("LoaderBody");
        body.AddComponent<ModelLocator>().modelTransform = model.transform;
        bodyPrefabs = [body];
        skins = Array.ConvertAll(bodyPrefabs, prefab => prefab.GetComponent<ModelLocator>().modelTransform.gameObject.GetComponent<ModelSkinController>().skins);
        availability.MakeAvailable();
    }
}

public class Language(string name)
{
    readonly Dictionary<string, string> strings = new();
    public readonly string name = name;

    // The game's string files are not shipped.
    public void LoadStrings() => strings.Clear();

    public void SetStringByToken(string token, string localizedString) => strings[token] = localizedString;

    public string GetLocalizedStringByToken(string token) => strings.GetValueOrDefault(token, token);
}

public class SkinDef : ScriptableObject
{
    public Sprite icon;
    public string nameToken;
    public GameObject rootObject;
    public SkinDef[] baseSkins;
    public UnlockableDef unlockableDef;
    public GameObjectActivation[] gameObjectActivations;
    public CharacterModel.RendererInfo[] rendererInfos;
    public MeshReplacement[] meshReplacements;
    public MinionSkinReplacement[] minionSkinReplacements;
    public ProjectileGhostReplacement[] projectileGhostReplacements;
    Material[] bakedMaterials;

    void Awake() => bakedMaterials = Array.ConvertAll(rendererInfos, info => info.defaultMaterial);

    public struct GameObjectActivation { }

    public struct MeshReplacement { public Mesh mesh; public Renderer renderer; }

    public struct MinionSkinReplacement { }

    public struct ProjectileGhostReplacement { }
}

public class CharacterModel
{
    public struct RendererInfo
    {
        public Material defaultMaterial;
        public ShadowCastingMode defaultShadowCastingMode;
        public bool ignoreOverlays;
        public Renderer renderer;
    }
}

public class ModelLocator : MonoBehaviour
{
    public Transform modelTransform;
}

public class ModelSkinController : MonoBehaviour
{
    public SkinDef[] skins;
}

public class UnlockableDef : ScriptableObject { }
