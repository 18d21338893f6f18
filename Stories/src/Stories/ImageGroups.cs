namespace Stories
{
    /// <summary>
    /// The names are the ImageLoader cache groups.
    /// </summary>
    public enum ImageGroups { MAIN_MENU, GAMEPLAY, CHAPTER_IMAGES, TUTORIAL_BOOK_COVERES }
}
