/*
 * Starts the ElysiumLoader plugin against the stub catalog and checks what it produces.
 * LoaderBody's skins must gain a second skin with the expected name, base skin, icon, materials,
 * shader and meshes, and its name must resolve in each loaded language. A missing body must be
 * logged, and two network-registration attributes must target methods.
 */
using System.Reflection;
using ElysiumLoader;
using RoR2;
using UnityEngine;
using Xunit;

public class PluginTests
{
    // The game's state is static: loaded once, as in the example.
    static PluginTests()
    {
        new GameObject("BepInEx_Manager").AddComponent<ElysiumLoaderPlugin>();
        BodyCatalog.Init();
    }

    static SkinDef[] LoaderSkins => BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(BodyCatalog.FindBodyPrefab("LoaderBody"))];

    [Fact]
    public void LoaderBodyGetsTheElysiumLoaderSkin()
    {
        SkinDef[] skins = LoaderSkins;
        // The catalog's array and the model's skin controller must be one array, so the added skin
        // is seen through both.
        Assert.Same(skins, skins[1].rootObject.GetComponent<ModelSkinController>().skins);
        Assert.Equal("ElysiumLoader", skins[1].name);
        Assert.Equal(new[] { skins[0] }, skins[1].baseSkins);
        Assert.Equal("ElysiumLoaderIcon", skins[1].icon.name);
        Assert.Equal(new[] { "marE.Loader", "marE.Loader", "marConcord" }, skins[1].rendererInfos.Select(info => info.defaultMaterial.name));
        Assert.Equal(new[] { "E.Loader_Body.new", "E.Loader_Robe Hip", "Elysium_Concord.UV" }, skins[1].meshReplacements.Select(mesh => mesh.mesh.name));
    }

    [Fact]
    public void SkinMaterialsCarryTheGameShader() =>
        Assert.All(LoaderSkins[1].rendererInfos, info => Assert.Equal("Hopoo Games/Deferred/Standard", info.defaultMaterial.shader.name));

    [Theory]
    [InlineData("en")]
    [InlineData("fr")]
    public void SkinNameComesFromTheLanguage(string name)
    {
        Language language = new(name);
        language.LoadStrings();
        string token = LoaderSkins[1].nameToken;
        // The stub's LoadStrings clears every string, so this passes only if the token's text is
        // set again after each load. An unset token would come back as itself, which the line
        // above rules out.
        Assert.NotEqual("ElysiumLoader", token);
        Assert.Equal("ElysiumLoader", language.GetLocalizedStringByToken(token));
    }

    [Fact]
    public void MissingLoaderBodyIsLoggedAndSkinDefAwakeUnhooked()
    {
        GameObject body = BodyCatalog.FindBodyPrefab("LoaderBody");
        TextWriter console = Console.Out;
        StringWriter log = new();
        // Renaming makes the lookup of LoaderBody find nothing. The stub logger writes to Console,
        // so redirecting Console captures the error. Both are restored because the catalog is
        // static and shared with the other tests.
        body.name = "OtherBody";
        Console.SetOut(log);
        typeof(ElysiumLoaderPlugin).GetMethod("BodyCatalogInit", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        Console.SetOut(console);
        body.name = "LoaderBody";
        Assert.Contains("Failed to add \"ElysiumLoader\" skin to \"LoaderBody\"", log.ToString());
        // With the hook gone, CreateInstance reaches the stub SkinDef.Awake, which throws because
        // rendererInfos is still null.
        Assert.ThrowsAny<Exception>(() => ScriptableObject.CreateInstance<SkinDef>());
    }

    [Theory]
    [InlineData("R2API.Utils")]
    [InlineData("EnigmaticThunder.Util")]
    public void NetworkRegistrationAttributesShipForMethods(string space) =>
        Assert.Equal(AttributeTargets.Method, typeof(ElysiumLoaderPlugin).Assembly.GetType(space + ".ManualNetworkRegistrationAttribute").GetCustomAttribute<AttributeUsageAttribute>().ValidOn);
}
