/*
 * Displays one book in a list, with its localized name, new and completed tags, a progress slider
 * and a cover image fetched by URL. Init records the book id and resolves services. It builds the
 * cover URL from the first asset bundle variant and the bookCoverId, shows a loading image, and
 * subscribes to the shared image loader's onImageLoaded. OnImageLoaded accepts only the callback
 * whose path matches that URL. A click plays a sound and dispatches BOOK_FOCUSED or BOOK_SELECTED
 * with the book id. The pressed and default states drive a scale tween.
 */
using UnityEngine;
using UnityEngine.UI;
using AppTemplateMaxi;
using BranoVex.Unity;
using GarraVel;
using GarraVel.SFX;
using GarraVel.AssetBundles;
using UnityEngine.EventSystems;

namespace Stories.BookViewer
{
    public class UIBookSlot : MonoBehaviour, IPointerClickHandler
    {
        public ComponentsProvider componentProvider;
        public Image bookView;
        public Text bookName;
        public GameObject newTag;
        public GameObject completedTag;
        public Slider bookProgress;
        public GameObject loadingImage;

        /// <summary>
        /// Anchored y positions for the name label, chosen by AlignBookName depending on whether
        /// the progress slider is shown.
        /// </summary>
        public int textHeightWithoutSlider;
        public int textHeightWithSlider;

        public TweenScale pressTween;

        private string bookId;
        public string BookId
        {
            get { return bookId; }
        }

        protected IEventDispatcher eventDispatcher;
        protected IAssetBundleManager assetBundleManager;

        protected ImageLoader imageLoader;

        /// <summary>
        /// When set, a click only focuses the book instead of selecting it.
        /// </summary>
        protected bool focusInsteadOfClick;

        /// <summary>
        /// Tracks whether the press tween has been played in, so in and out alternate.
        /// </summary>
        protected bool pressedState;

        /// <summary>
        /// Base of the cover URL; Init appends the variant, a slash, the bookCoverId and ".png".
        /// </summary>
        protected string BOOK_URL = "https://storage.googleapis.com/assets.stories.quaritro.com/books/covers/";

        /// <summary>
        /// The loader is shared and reports every image it loads, so this URL is how the slot
        /// recognizes its own cover.
        /// </summary>
        protected string loadedUrl = string.Empty;

        public void Init(GameConfigBookDefinition bookData, bool focusInsteadOfClick = false)
        {
            bookId = bookData.bookId;
            eventDispatcher = this.componentProvider.components.Get<IEventDispatcher>();
            assetBundleManager = this.componentProvider.components.TryGet<IAssetBundleManager>();
            imageLoader = this.componentProvider.components.Get<ImageLoader>();

            bookName.text = Zallezo.GetString(bookData.bookName, bookData.bookName);

            newTag.SetActive(false);
            // The slider starts hidden; SetProgress is the only call that shows it.
            bookProgress.gameObject.SetActive(false);

            this.focusInsteadOfClick = focusInsteadOfClick;

            var variants = assetBundleManager.config.variants;
            // Only the first configured variant is used for the path; an empty variants list would
            // throw here.
            string variant = variants[0];
            loadedUrl = BOOK_URL + variant + "/" + bookData.bookCoverId + ".png";
            imageLoader.onImageLoaded += OnImageLoaded;
            loadingImage.gameObject.SetActive(true);
            // Passing the placeholder sprite's pivot and pixelsPerUnit lets the loaded sprite keep
            // the same geometry as the one it replaces.
            imageLoader.LoadImage(loadedUrl, bookView.sprite.pivot, bookView.pixelsPerUnit, ImageGroups.MAIN_MENU.ToString());
        }

        //Use to make sure books with progressbar will align the name up
        public void AlignBookName(bool isProgress)
        {
            Vector2 recPosition = bookName.rectTransform.anchoredPosition;
            recPosition.y = isProgress == false ? textHeightWithoutSlider : textHeightWithSlider;
            bookName.rectTransform.anchoredPosition = recPosition;
        }

        void OnImageLoaded(Sprite image, string localPath)
        {
            // Callbacks for other slots' images or promos carry a different path and are ignored.
            if (loadedUrl == localPath)
            {
                if (image != null)
                {
                    // Unsubscribes only after a successful load. After a failure the slot stays
                    // subscribed and the loading image stays visible.
                    imageLoader.onImageLoaded -= OnImageLoaded;
                    bookView.sprite = image;
                    loadingImage.gameObject.SetActive(false);
                }
                else
                {
                    Debug.Log("Book cover loading Failed");
                }
            }
        }

        public void SetCompleted(bool value)
        {
            if (completedTag != null)
            {
                completedTag.SetActive(value);

                // Showing the completed tag hides the new tag, but only when a completed tag is
                // assigned.
                if (newTag.activeSelf)
                {
                    newTag.SetActive(false);
                }
            }
        }

        public void SetPressedState()
        {
            // A request is dropped while the tween is still running, and pressedState stops
            // StartIn from playing twice in a row.
            if (pressTween.currentState == TweenBase.TweenState.STOPPED && !pressedState)
            {
                pressTween.StartIn();
                pressedState = true;
            }
            
        }

        public void SetDefaultState()
        {
            // Plays the tween out only if it was pressed in and has finished, so a release
            // arriving mid-tween is ignored.
            if (pressTween.currentState == TweenBase.TweenState.STOPPED && pressedState)
            {
                pressTween.StartOut();
                pressedState = false;
            }
        }

        public void SetNew(bool value)
        {
            newTag.SetActive(value);
        }

        public void SetProgress(float value)
        {
            // Showing the slider is part of setting progress; callers also use AlignBookName to
            // move the label above it.
            bookProgress.gameObject.SetActive(true);
            bookProgress.value = value;
        }

        void OnDestroy()
        {
            if (imageLoader != null)
            {
                // Removes the handler so the shared loader does not call back into a destroyed
                // slot.
                imageLoader.onImageLoaded -= OnImageLoaded;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            MonoSingleton<SoundManager>.instance.PlaySound<StoriesSounds>(StoriesSounds.BUTTON_GENERAL);

            if (focusInsteadOfClick)
                eventDispatcher.Dispatch<NavigationEvents>(new NavigationEvents("BOOK_FOCUSED", bookId));
            else
                eventDispatcher.Dispatch<NavigationEvents>(new NavigationEvents("BOOK_SELECTED", bookId));
        }
    }
}
