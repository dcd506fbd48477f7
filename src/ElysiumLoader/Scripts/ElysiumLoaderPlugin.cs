/*
 * Loads an embedded asset bundle and uses it to add an extra "ElysiumLoader" skin to the Loader
 * survivor. Awake stores the bundle in a static field, hooks language loading so the skin's name
 * token resolves, and swaps the shader on two bundle materials. It also schedules skin creation
 * until BodyCatalog is ready. The skin is then built from bundle meshes and materials while
 * SkinDef.Awake is hooked to a no-op, and appended to the model's ModelSkinController and
 * BodyCatalog.skins.
 */
using BepInEx;
using System.IO;
using System.Reflection;
using BepInEx.Logging;
using RoR2;
using UnityEngine;
using System;
using MonoMod.RuntimeDetour;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace ElysiumLoader{
    
    [BepInPlugin("com.PrinoLor.ElysiumLoader", "ElysiumLoader", "1.0.1")]

    public class ElysiumLoaderPlugin : BaseUnityPlugin{
        
        /// <summary>
        /// Set once in Awake, and every later asset lookup reads it, so it must be loaded before
        /// ReplaceShaders runs or the catalog callback fires.
        /// </summary>
        private static AssetBundle assetBundle;

        /// <summary>
        /// Holds the bundle materials whose shader ReplaceShaders swapped.
        /// </summary>
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();

        internal static ElysiumLoaderPlugin Instance { get; private set; }

        internal static ManualLogSource InstanceLogger { get; private set; }
        
        private void Awake(){
            
            Instance = this;
            InstanceLogger = Logger;
            
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            // GetManifestResourceStream returns null when no embedded resource has exactly this
            // name.
            using (Stream stream = thisAssembly.GetManifestResourceStream("ElysiumLoader.prinolorelysiumloader"))
            {
                assetBundle = AssetBundle.LoadFromStream(stream);
            }
            
            // Skin creation needs FindBodyPrefab, FindBodyIndex and BodyCatalog.skins, so it waits
            // until the catalog reports it is available.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);
            
            // The Hook object is not kept, so this detour on Language.LoadStrings stays active for
            // the whole session.
            new Hook(typeof(Language).GetMethod("LoadStrings"), new Action<Action<Language>, Language>(LanguageLoadStrings)).Apply();

            ReplaceShaders();
        }

        private static void ReplaceShaders(){
            
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/marE.Loader.mat", "Hopoo Games/Deferred/Standard"));
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/marConcord.mat", "Hopoo Games/Deferred/Standard"));
        }
        
        private static Material LoadMaterialWithReplacedShader(string materialPath, string shaderName){
            
            Material material = assetBundle.LoadAsset<Material>(materialPath);
            // Shader.Find looks the shader up by name among shaders the game has loaded, so the
            // material renders with the game's deferred shader instead of the bundle's.
            material.shader = Shader.Find(shaderName);
            return material;
        }
        
        /// <summary>
        /// Calls orig first so the language's own strings are loaded before the skin token is
        /// added. Both branches set the same text, so every language shows "ElysiumLoader".
        /// </summary>
        private static void LanguageLoadStrings(Action<Language> orig, Language self){
            
            orig(self);
            switch (self.name.ToLower())
            {
                case "en":
                    self.SetStringByToken("PRINOLOR_SKIN_ELYSIUMLOADER_NAME", "ElysiumLoader");
                    break;
        
                default:
                    self.SetStringByToken("PRINOLOR_SKIN_ELYSIUMLOADER_NAME", "ElysiumLoader");
                    break;
            }
        }

        /// <summary>
        /// Replaces SkinDef.Awake while hooked; it never calls orig, so the real Awake body does
        /// not run.
        /// </summary>
        private static void Nothing(Action<SkinDef> orig, SkinDef self){
        }
        
        private static void BodyCatalogInit(){
            
            // The no-op hook is active only while the new SkinDef is created and filled, so the
            // Awake call made by CreateInstance is skipped. Undo then restores Awake for all other
            // SkinDefs.
            Hook awakeHook = new Hook(typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance), new Action<Action<SkinDef>, SkinDef>(Nothing));
            awakeHook.Apply();
            
            AddLoaderBodyElysiumLoaderSkin();
            awakeHook.Undo();
        }

        private static void AddLoaderBodyElysiumLoaderSkin(){

            string bodyPrefabName = "LoaderBody";
            string skinName = "ElysiumLoader";

            try{

                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyPrefabName);
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject modelBase = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = modelBase.GetComponent<ModelSkinController>();
                
                // Passing true includes inactive renderers. Indexes 0 to 2 below depend on this
                // order, and fewer than three renderers throws, which the catch logs.
                Renderer[] renderers = modelBase.GetComponentsInChildren<Renderer>(true);

                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\ElysiumLoader\\Icons\\ElysiumLoaderIcon.png");
                skin.name = skinName;
                skin.nameToken = "PRINOLOR_SKIN_ELYSIUMLOADER_NAME";
                skin.rootObject = modelBase;

                // Using the controller's first skin as the base means the new skin starts from the
                // default appearance.
                skin.baseSkins = new[]{
                    skinController.skins[0]
                };

                skin.unlockableDef = null;

                skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();

                // Renderers 2 and 1 get the marE.Loader material and renderer 0 gets marConcord.
                skin.rendererInfos = new CharacterModel.RendererInfo[]{
                    new CharacterModel.RendererInfo{
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marE.Loader.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[2]
                    },
                    new CharacterModel.RendererInfo{
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marE.Loader.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[1]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marConcord.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    }
                };

                // Each replacement mesh targets the same renderer index as its material entry
                // above.
                skin.meshReplacements = new[]{
                    new SkinDef.MeshReplacement{
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\ElysiumLoader\\Meshes\\E.Loader_Body.new.mesh"),
                        renderer = renderers[2]
                    },
                    new SkinDef.MeshReplacement{
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\ElysiumLoader\\Meshes\\E.Loader_Robe Hip.mesh"),
                        renderer = renderers[1]
                    }, 
                    new SkinDef.MeshReplacement{
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\ElysiumLoader\\Meshes\\Elysium_Concord.UV.mesh"),
                        renderer = renderers[0]
                    }
                };

                skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();

                skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                
                // Resize copies the skins into a new array one slot longer. With 4 skins, the
                // array grows to 5 and the new skin goes at index 4.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                // The catalog keeps its own skin array per body index, so it is pointed at the
                // new, longer array.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }

            catch (Exception ex){
                
                // Any failure is logged and swallowed, so the plugin keeps loading without the
                // skin.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyPrefabName}\"");
                InstanceLogger.LogError(ex);
            }
        }
    }
}
