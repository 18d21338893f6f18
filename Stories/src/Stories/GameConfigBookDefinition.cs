/*
 * Describes one book in the config: catalog metadata, bundles, main and character chapters, tokens
 * and character customization sets. Its lookups scan arrays and lists in order and return the
 * first match. When nothing matches they return null or an empty list, and GetToken also logs the
 * miss.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stories
{
    
[Serializable]
public class GameConfigBookDefinition
{
    public const string ACTION_SEND_STORY = "SEND_STORY";

    public string bookId;
    public string bookName;
    public string bundleId;
    public long bundleTimeStamp;
    public string requiredClientVersion;
    public int bookViewerPosition;
    public int fileSize;
    public int uncompressedFileSize;
    public string category;
    public bool updated;
    public string bookCoverId;
    public string bookBannerId;
    public bool isRemote = true;
    public bool isReleased = false;
    public bool isNew = false;
    public bool isComingSoonGeneric;
    public string nextRelease = string.Empty;
    public string bigCoverId = string.Empty;
    public string commingSoon = string.Empty;
    public bool hideInBookViewer;

    public GameConfigBundleDefinition chapterData;
    public GameConfigBundleDefinition snippetData;
    /// <summary>
    /// Sorted by chapterNumber when GameConfig.Init runs, and searched before characterChapters.
    /// </summary>
    public GameConfigChapterDefinition[] chapters;
    public GameConfigCharacterChapterDefinition[] characterChapters;

    /// <summary>
    /// AssetBundleNamesProvider adds these when a chapter has no required bundles.
    /// </summary>
    public GameConfigBundleDefinition[] bundles;

    public List<GameConfigBookToken> tokensConfig;

    public List<GameConfigCustomizationTypeData> customziationData;

    public string bookRateRewardToken;

    public string[] loadingScreens;
    public string localNotificationTryTitle;
    public string localNotificationTryMessage;
    public string customAction;

    public string contextualCurrency;

    /// <summary>
    /// A main chapter wins over a character chapter with the same number. Character chapters are
    /// only checked when that array is present, and the result is null if neither array has the
    /// number.
    /// </summary>
    public GameConfigChapterDefinition GetChapterConfig(int chapterNumber)
    {
        foreach (GameConfigChapterDefinition def in chapters)
        {
            if (def.chapterNumber == chapterNumber)
            {
                return def;
            }
        }
        //if we didn't find it in the main chapters we will check to see if it is a character chapter
        if (characterChapters != null)
        {
            foreach (GameConfigChapterDefinition def in characterChapters)
            {
                if (def.chapterNumber == chapterNumber)
                {
                    return def;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Uses only the first set that matches both the type name and the character. An unknown slot
    /// logs an error and gets a new empty list. For known slots, the stored list itself is
    /// returned, so changes to it change the config.
    /// </summary>
    public List<GameConfigCustomizationItem> GetItemsForSlot(string characterId, GameConfigCustomizationSlot slot, string customizationType)
    {
        foreach (GameConfigCustomizationTypeData customization in customziationData)
        {
            if (customization.typeName == customizationType && customization.character == characterId)
            {
                if (slot == GameConfigCustomizationSlot.HAIR)
                {
                    return customization.hairElements;
                }
                else if (slot == GameConfigCustomizationSlot.HEAD)
                {
                    return customization.headElements;
                }
                else if (slot == GameConfigCustomizationSlot.CLOTHES)
                {
                    return customization.clothElements;
                }
                else
                {
                    Debug.LogError("Unsupported Customization slot requested " + slot);
                    return new List<GameConfigCustomizationItem>();
                }
            }
        }
        return new List<GameConfigCustomizationItem>();
    }

    /// <summary>
    /// Example: slot HAIR with id 3 returns the first hair item with id 3 from the matching set, or
    /// null.
    /// </summary>
    public GameConfigCustomizationItem GetItemDefinition(string characterId, GameConfigCustomizationSlot slot, string customizationType, int id)
    {
        List<GameConfigCustomizationItem> items = GetItemsForSlot(characterId, slot, customizationType);

        foreach (GameConfigCustomizationItem item in items)
        {
            if (item.id == id)
            {
                return item;
            }
        }
        return null;
    }

    public GameConfigCustomizationTypeData GetCustomizationData(string characterId, string customizationType)
    {
        foreach (GameConfigCustomizationTypeData typeData in customziationData)
        {
            if (customizationType == typeData.typeName && typeData.character == characterId)
            {
                return typeData;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches tokenItemName exactly. On a miss, it logs an error and returns null.
    /// </summary>
    public GameConfigBookToken GetToken(string tokeName)
    {
        foreach (GameConfigBookToken token in tokensConfig)
        {
            if (token.tokenItemName == tokeName)
            {
                return token;
            }
        }

        Debug.LogError("Definition for token " + tokeName + " not found!");
        return null;
    }

    /// <summary>
    /// True only when the currency name is neither null nor empty.
    /// </summary>
    public bool HaveContextualCurrency()
    {
        return !string.IsNullOrEmpty(contextualCurrency);
    }

}

}
