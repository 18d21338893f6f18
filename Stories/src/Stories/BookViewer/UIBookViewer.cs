using UnityEngine;

using AppTemplateMaxi;
using GarraVel;
using GarraVel.AssetBundles;
using UnityEngine.SceneManagement;
using BranoVex.Unity;

namespace Stories.BookViewer
{
    public class UIBookViewer : MonoBehaviour
    {
        public ComponentsProvider componentsProvider;
        [Header("Layouts")]
        public BookViewerLayout standardLayout;
        public BookViewerLayout bookCoverLayout;

        protected GameConfig gameConfig;
        protected GameStateDataSynchronizer playerData;

        protected IEventDispatcher eventDispatcher;
        protected bool inited;

        protected BookViewerLayout currentLayout;

        public void ShowBooks()
        {
            gameConfig = this.componentsProvider.components.Get<GameConfig>();
            playerData = this.componentsProvider.components.Get<GameStateDataSynchronizer>();
            eventDispatcher = this.componentsProvider.components.Get<IEventDispatcher>();
            standardLayout.gameObject.SetActive(false);
            bookCoverLayout.gameObject.SetActive(false);

            switch (gameConfig.GetBookViewerLayoutType())
            {
                case BookViewerLayoutType.STANDARD:
                    currentLayout = standardLayout;
                    break;
                case BookViewerLayoutType.BOOK_COVER:
                    currentLayout = bookCoverLayout;
                    break;
                default:
                    currentLayout = standardLayout;
                    break;
            }

            currentLayout.Initialize(gameConfig, playerData, eventDispatcher);
            currentLayout.ShowBooks();

            inited = true;
        }

        void Update()
        {
#if UNITY_ANDROID || UNITY_WEBPLAYER || UNITY_STANDALONE
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    eventDispatcher.Dispatch("GAME_QUIT");
                }
            }
#endif
        }

        public void Clean()
        {
            if (currentLayout != null)
            {
                currentLayout.Clean();
            }
        }
    }
}
