/*
 * Boots the game from its first scene. On Start it sets the frame rate and builds the
 * RootController from a properties text, passing the cloud-save storage override if there is one
 * and null otherwise. It then activates the initializers object and loads the first real scene.
 * Initialize reads every controller from RootController.Instance, so it has to run after Create.
 * The scene is chosen by the first case that matches: a locked install, a required update, a
 * pending battle tutorial, or else the main scene.
 */
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.SceneLoading;
using MELROREN.Tutorial;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MELROREN
{
    public class First : MonoBehaviour
    {
        private const string _tutorialScene = "Tutorial";

        [SerializeField]
        private TextAsset propertiesAsset;
        [SerializeField]
        private GameObject initializers;
        private string _localPropertiesOverride;

        [SerializeField]
        private int targetFrameRate = 60;


        /// <summary>
        /// UseLocalPropertiesOverride returns false, so this always yields the text of
        /// propertiesAsset.
        /// </summary>
        string Properties
        {
            get
            {
                if (UseLocalPropertiesOverride)
                    return LocalPropertiesOverride;
                return propertiesAsset.text;
            }
        }

        bool UseLocalPropertiesOverride
        {
            get
            {
                return false;
            }
        }

        string LocalPropertiesOverride
        {
            get
            {
                if (UseLocalPropertiesOverride)
                    return _localPropertiesOverride;
                else
                    return null;
            }
        }

        protected virtual void Start()
        {
            FullInitialize();
        }

        void FullInitialize()
        {
            Application.targetFrameRate = targetFrameRate;
            // Consume is called only after this check passes, so one boot takes the override at
            // most once.
            if (MELRORENGameSparksCloudSaveController.HasCloudStorageOverride == true)
            {
                RootController.Create(Properties, MELRORENGameSparksCloudSaveController.ConsumeCloudStorageOverride());
            }
            else
            {
                RootController.Create(Properties, null);
            }

            AwakeInitializers();
            Initialize();
        }

        void AwakeInitializers()
        {
            initializers.SetActive(true);
        }

        void Initialize()
        {
            UI.MelrorenFpsCounter.Create(UseLocalPropertiesOverride);

            //First initialize the shop controller, since other controllers depend on the Shop cost from remote properties
            RootController.Instance.ShopController.Init();
            //Then instantiate controllers that depend on remote properties
            RootController.Instance.CardPackDiscountController.Init(RootController.Instance.ShopController);

            TutorialController tutorialController = RootController.Instance.TutorialController;

            // The checks run in priority order, so a locked install wins over a required update,
            // which wins over the tutorial; only one scene load is started.
            if (RootController.Instance.GameLockController.IsInstallLocked())
            {
                CalrofenSplashLoader.LoadScene("LockedGameView", LockedGameSceneData.BetaEnded());
            }
            else if (RootController.Instance.VersionUpdateController.UpdateRequired)
            {
                CalrofenSplashLoader.LoadScene("LockedGameView", LockedGameSceneData.UpdateRequired());
            }
            else if( tutorialController.ShouldStartBattleTutorial() )
            {
                WelcomeTutorialLoader.LoadScene( "BattleView", null );
            }
            else
            {
                CalrofenSplashLoader.LoadScene( "Main", null );
            }
        }
    }
}
