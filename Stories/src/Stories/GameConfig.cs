/*
 * Holds the game's deserialized configuration: book, promo, achievement, tutorial, sound and
 * autoplay lists plus tuning values, with small data classes for character customization and
 * tutorial books. After loading, Init must run once. It sorts each book's chapters by number and
 * the promos by position, and it builds soundMap, which AssetBundleNamesProvider uses for sound
 * lookups. The lookup helpers scan lists in order, and the two variant strings are parsed into
 * enums with a fallback to the standard value.
 */
using GarraVel.SFX;
using System.Collections.Generic;
using System;

namespace Stories
{
  
//##################################################################
[Serializable]  
public class GameConfigCustomizationItem
{
    public string name;

    public string assetName;

    public string premiumItemName;

    public int id;

    public bool isAngled;

}

[Serializable]  
public class GameConfigCustomizationTypeData
    {
    public string defaultNameKey = string.Empty;

    public string typeName;
    /// <summary>
    /// Empty by default; the customization lookups in GameConfigBookDefinition match it against the
    /// requested character id.
    /// </summary>
    public string character = string.Empty;

    public List<GameConfigCustomizationItem> hairElements = new List<GameConfigCustomizationItem>();
    public List<GameConfigCustomizationItem> headElements = new List<GameConfigCustomizationItem>();
    public List<GameConfigCustomizationItem> clothElements = new List<GameConfigCustomizationItem>();

    public string headVariable;
    public string clothesVariable;
    public string hairVariable;

}

[Serializable]  
public class GameConfigTutorialBook
{
    public string bookId;

    public string tutorialBookCover;
}
   
//##################################################################
[Serializable]  
public class GameConfig
{
    public List<GameConfigBookDefinition> books = new List<GameConfigBookDefinition>();    
    public List<GameConfigPromo> promos = new List<GameConfigPromo>();
    public List<GameConfigPromo> shopPromos = new List<GameConfigPromo>();

    public long manifestTimestamp;

    public float TIMED_CHOICE_TIME = 20;

    public float PREMIUM_CHOICE_HOLD_TIME = 0.3f;

    public int KEY_REGEN_TIME_IN_S = 20;
    public int MAX_KEY_COUNT = 2;

    public float PROMO_CHANGE_TIME = 10;
    
	public float CLICK_DELAY = 0.15f;

    public bool AUTO_FORWARD_ENABLED = true;

    public string TUTORIAL_VARIANT = "Standard";
    public string LOBBY_VARIANT = "Standard";


    public string SPLASH_SCREEN_NAME = "test";
	
	public int LIBRARY_POPUP_DIALOGS_COUNT = 50;
	public int AUTOPLAY_POPUP_DIALOGS_COUNT = 4;
	public int SYNC_NODE_COUNT = 3;
	public int LOADING_TIP_CHANGE_TIME = 3;	
	public int LOGIN_COUNT_FB_CONNECT_POPUP = 2;
	public int LOGIN_MODULO_FB_CONNECT_POPUP = 5;

	public bool INSTANT_BACKGROUND_ENABLED = false;
	
	public string MIN_GAME_VERSION = "0.7.0";
    public string SUPPORT_MAIL = String.Empty;
	public string SEND_BOOK_MAIL = String.Empty;

    public string TUTORIAL_GIFT_DEEPLINK = String.Empty;

    //Rate Us values
    public float IS_SIGNIFICANT_DURATION = 2.5f;
    public float UI_HIDE_DURATION = 0.15f;

    public List<GameConfigAchievementDefinition> achievements = new List<GameConfigAchievementDefinition>();
    public List<GameConfigTutorialBook> tutorialBooks = new List<GameConfigTutorialBook>();
    
    public List<GameConfigBundleDefinition> soundList = new List<GameConfigBundleDefinition>();

    public List<GameConfigAutoPlaySpeedDefinition> autoPlaySpeed = new List<GameConfigAutoPlaySpeedDefinition>();

    /// <summary>
    /// Filled only by Init. Each key is the part of a sound bundleId after its last '/', so the map
    /// stays empty until Init runs.
    /// </summary>
    public Dictionary<string, GameConfigBundleDefinition> soundMap = new Dictionary<string, GameConfigBundleDefinition>();

    /// <summary>
    /// Scans the books in order and returns the first one whose id matches, or null.
    /// </summary>
    public GameConfigBookDefinition GetBook(string bookId)
    {
        foreach (GameConfigBookDefinition book in books)
        {
            if (book.bookId == bookId)
            {
                return book;
            }

        }

        return null;
    }
    
    /// <summary>
    /// A level below zero, or at or above the list size, falls back to entry 1, the same entry that
    /// GetDefaultAutoSpeed returns. Example: level 7 with 3 entries gives autoPlaySpeed[1].
    /// </summary>
    public GameConfigAutoPlaySpeedDefinition GetAutoPlaySpeed(int currentAutoPlaySpeedLevel)
    {
        if(currentAutoPlaySpeedLevel >= autoPlaySpeed.Count || currentAutoPlaySpeedLevel < 0)
        {
            return autoPlaySpeed[1];
        }
        return autoPlaySpeed[currentAutoPlaySpeedLevel];       
    }
    
    public GameConfigAutoPlaySpeedDefinition GetDefaultAutoSpeed()
    {
        return GetAutoPlaySpeed(1);
    }

    public TutorialPanelType GetTutorialPanelType()
	{
		TutorialPanelType type = TutorialPanelType.Standard;
		try {
            // The parse ignores case. An unknown or null name throws, and the catch then returns
            // the Standard value set above.
            type = (TutorialPanelType)Enum.Parse(typeof(TutorialPanelType), TUTORIAL_VARIANT, true);
        }
        catch {
            UnityEngine.Debug.LogError("Invalid tutorial type - fallback to standard");
        }


        return type;
	}

	public BookViewerLayoutType GetBookViewerLayoutType()
	{
		BookViewerLayoutType type = BookViewerLayoutType.STANDARD;
		try {
            // Uses the same case-insensitive parse as the tutorial variant, with STANDARD as the
            // fallback.
            type = (BookViewerLayoutType)Enum.Parse(typeof(BookViewerLayoutType), LOBBY_VARIANT, true);
        }
        catch {
            UnityEngine.Debug.LogError("Invalid layout type - fallback to standard");
        }


        return type;

	}

        /// <summary>
        /// Sorts in place. Books without a chapters array are skipped, and characterChapters is
        /// left in its loaded order.
        /// </summary>
        public void Init()
        {
            // Pre-sort the chapter configuration

            foreach (var book in books)
            {
                // Check if a book has main chapters
                if (book.chapters != null)
                {
                    // Has the chapters sorted by chapter number ascending
                    Array.Sort(book.chapters, (a,b) =>
                    {
                        return a.chapterNumber.CompareTo(b.chapterNumber);
                    });
                }
            }

            // sort the promo's on relative position
            promos.Sort(( a, b ) => {
                return a.position.CompareTo(b.position);
            });

            char[] separator = new char[] { '/' };

            foreach (GameConfigBundleDefinition bundleDef in soundList)
            {
                string[] elements = bundleDef.bundleId.Split(separator);
                // Dictionary.Add throws on a duplicate key. Two sound bundles ending in the same
                // segment, or a second Init call, raise an ArgumentException.
                soundMap.Add(elements[elements.Length-1], bundleDef);
            }

        }
    }
    
}
