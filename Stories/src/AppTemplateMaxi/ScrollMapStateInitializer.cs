/*
 * Scene initializer that builds the scroll map before the scene's state is entered.
 * StartInitialization starts a ScrollMapInitializationStrategy at the stored last played level,
 * and Update drives it each frame. Finish moves the map into this scene and registers it before
 * calling the base finish.
 */
using GarraVel.AssetBundles;
using GarraVel.LevelSelection;
using UnityEngine;
using GarraVel;
using UnityEngine.SceneManagement;

namespace AppTemplateMaxi
{
    public class ScrollMapStateInitializer : SceneInitializer
	{
        public ComponentsProvider componentProvider;
        private ScrollMapInitializationStrategy scrollMapInit;

        public override void StartInitialization()
        {
            this.scrollMapInit = new ScrollMapInitializationStrategy(
                this.componentProvider.components.Get<IAssetBundleManager>(),
                gameObject.scene,
                true
            );

            this.scrollMapInit.onFinish += this.Finish;
            this.scrollMapInit.Init(
                this.componentProvider.components.Get<IDataStore>().GetInt("LAST_PLAYED_LEVEL")
            );
        }

        public override void Finish()
        {
            // Moving the map puts it in this object's scene rather than whichever scene was active
            // when it was instantiated.
            SceneManager.MoveGameObjectToScene(this.scrollMapInit.scrollMap.gameObject, gameObject.scene);
            this.componentProvider.components.Register(this.scrollMapInit.scrollMap);
            base.Finish();
        }

        /// <summary>
        /// Does nothing until StartInitialization has created scrollMapInit.
        /// </summary>
        void Update()
        {
            if (this.scrollMapInit != null)
                this.scrollMapInit.OnUpdate();
        }

        void OnDestroy()
        {
            // This unregisters the map that Finish registered.
            if (this.scrollMapInit != null)
                this.componentProvider.components.Unregister(this.scrollMapInit.scrollMap);
        }
    }
}
