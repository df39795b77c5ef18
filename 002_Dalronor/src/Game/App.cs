/*
 * Brings the game up in one fixed order at startup. The SDK and purchase managers start first,
 * then the sound manager and a controller prefab that persists across scenes. Level data comes
 * next: the current level is reloaded, and a guide and an opening effect may appear. DOTween is
 * set up last. Each step reaches its manager through a singleton accessor. A missing controller
 * prefab or an unloadable level list throws and ends Awake before the later steps run.
 */
using System;
using UnityEngine;
using DG.Tweening;

using RendalioRes;
using Dalronor.UI;

namespace Dalronor.Game
{
    public class App : MonoBehaviour
    {
        void Awake()
        {
            Application.targetFrameRate = 60;

            InitSDK();
            InitIAP();
            InitSound();
            InitController();
            InitMap();
            InitDoTween();
        }

        void InitSDK()
        {
            // Initialize SDK Manager
            RSSingleton<SdkMgr>.Instance.Init();
        }

        void InitIAP()
        {
            RSSingleton<IapMgr>.Instance.Init();
        }

        void InitSound()
        {
            // Initialize sound system
            RSUnitySingleton<SoundMgr>.Instance.Init();
        }

        void InitController()
        {
            // Instantiate controller
            string path = "Common/controller";
            var prefab = Resources.Load<GameObject>(path);
            // Throwing here means the map and DOTween setup never run without the controller in
            // place.
            if (prefab == null) throw new Exception("InitController() - load failed: path=" + path);

            var instance = Instantiate(prefab);
            var canvas = instance.GetComponentInChildren<Canvas>();
            // Switching the canvas to camera space on the main camera makes it render through the
            // scene camera, and DontDestroyOnLoad below keeps it alive across scene loads.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = Camera.main;

            DontDestroyOnLoad(instance);
        }

        void InitMap()
        {
            // Load level data
            string path = "Maps/list";
            var levelData = Resources.Load<LevelStoreData>(path);
            if (levelData == null)
            {
                // When no list asset exists at Maps/list, the list is rebuilt through LevelStore
                // instead, and loading fails only if that also returns null.
                levelData = LevelStore.RefreshMapList(false);
                if (levelData == null)
                    throw new Exception("InitMap() - load failed: path=" + path);
            }

            // Setup level data container
            RSUnitySingleton<GameMgr>.Instance.SetupLevelData(levelData);

            // Called after SetupLevelData, and Level is read right after it to decide whether the
            // guide appears.
            RSUnitySingleton<GameMgr>.Instance.ReloadLevel();

            // Show guide if play first level
            if (RSUnitySingleton<GameMgr>.Instance.Level == 0)
            {
                // Instantiate guide
                path = "Guide/ui_guide";
                var prefab = Resources.Load<UIPanelGuide>(path);
                if (prefab != null)
                {
                    var guide = Instantiate(prefab);
                    var uiRoot = GameObject.Find("UIRoot");
                    if (uiRoot != null)
                    {
                        // SetParent keeps the world transform by default, so position and local
                        // scale are then reset to UIRoot's position and unit scale.
                        guide.transform.SetParent(uiRoot.transform);
                        guide.rectTransform().position = uiRoot.transform.position;
                        guide.rectTransform().localScale = Vector3.one;
                    }
                }
            }

            SpriteEffect.Create("Effect/eff_opening");
        }

        void InitDoTween()
        {
            DOTween.Init(true, true, LogBehaviour.ErrorsOnly);
        }
    }
}
