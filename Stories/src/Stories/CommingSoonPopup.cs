/*
 * Shows a coming-soon book. Init clears the image, shows a loading indicator, starts loading the
 * book's PNG, and looks up a description from a key built from the book id. The ImageLoader's
 * onImageLoaded handler swaps in the sprite and hides the indicator. The handler unsubscribes
 * itself on first load and again in OnClosed, so a popup closed before loading finishes leaves no
 * handler behind.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraVel.AssetBundles;
using GarraVel;
using BranoVex.Unity;

namespace Stories
{
    public class CommingSoonPopup : StoriesBasePopup
    {
        public Text bookDescription;
        public Image bookImage;
        public GameObject loadingImage;

        protected ImageLoader imageLoader;
        protected string BOOK_URL = "https://storage.googleapis.com/assets.stories.example/books/commingSoon/";

        public void Init(ImageLoader imageLoader, IAssetBundleManager assetBundleManager, GameConfigBookDefinition bookData)
        {
            this.imageLoader = imageLoader;

            //Clear the sprite
            bookImage.sprite = null;

            //Set event for onImageLoad
            imageLoader.onImageLoaded += OnImageLoaded;

            loadingImage.SetActive(true);

            string[] variants = assetBundleManager.config.variants;
            // Only the first variant is used, so the array must not be empty. For example, variant
            // "hd" with commingSoon "book1" gives BOOK_URL + "hd/book1.png".
            string variant = variants[0];

            //Get correct url
            string url = BOOK_URL + (variant + "/" + bookData.commingSoon + ".png");

            //Start loading the requested book image
            imageLoader.LoadImage(url, new Vector2(0.5f, 0.5f), bookImage.pixelsPerUnit, ImageGroups.MAIN_MENU.ToString());

            //Set description
            string key = bookData.bookId.ToUpper() + "_COMMNG_SOON_DESCRIPTION";
            // For example, bookId "abc" gives the key "ABC_COMMNG_SOON_DESCRIPTION", which is
            // passed as both arguments.
            bookDescription.text = Zallezo.GetString(key, key);
        }

        private void OnImageLoaded(Sprite arg1, string arg2)
        {
            bookImage.sprite = arg1;

            loadingImage.gameObject.SetActive(false);

            imageLoader.onImageLoaded -= OnImageLoaded;
        }

        protected override void OnClosed()
        {
            base.OnClosed();

            imageLoader.onImageLoaded -= OnImageLoaded;
        }
    }
}
