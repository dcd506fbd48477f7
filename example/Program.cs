/*
 * Builds the plugin and the stub catalog, loads the language named by the first argument ("en"
 * when none is given), then prints each LoaderBody skin with its token's localized text, each
 * renderer's material and shader, and each mesh replacement.
 */
using ElysiumLoader;
using RoR2;
using UnityEngine;

// BepInEx loads the plugin, then the game starts its catalog and loads a language.
new GameObject("BepInEx_Manager").AddComponent<ElysiumLoaderPlugin>();
BodyCatalog.Init();
Language language = new(args.Length > 0 ? args[0] : "en");
language.LoadStrings();

foreach (SkinDef skin in BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(BodyCatalog.FindBodyPrefab("LoaderBody"))])
{
    Console.WriteLine($"{skin.name}: {skin.nameToken} = \"{language.GetLocalizedStringByToken(skin.nameToken)}\"");
    foreach (CharacterModel.RendererInfo info in skin.rendererInfos)
        Console.WriteLine($"  {info.renderer.name}: material {info.defaultMaterial.name}, shader {info.defaultMaterial.shader.name}");
    foreach (SkinDef.MeshReplacement replacement in skin.meshReplacements)
        Console.WriteLine($"  {replacement.renderer.name}: mesh {replacement.mesh.name}");
}
