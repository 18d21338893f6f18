/*
 * Describes one chapter: its number, texts, cost, tokens and bundles. AssetBundleNamesProvider
 * adds chapterBundle first, and a non-empty requiredBundles takes the place of the book-wide
 * bundle list.
 */
using System;

namespace Stories
{

[Serializable]
public class GameConfigChapterDefinition
{
    public int chapterNumber;
    public string chapterName;
    public string chapterDescription;
    public int checkpointCount;
    public int playCost;
    public bool isReleased;
    public GameConfigChapterImportantChoice[] importantChoices;
    public string[] chapterTokens;
    public string chapterRewardToken;
    public GameConfigBundleDefinition chapterBundle;
    public string[] requiredBundles;
    public bool squezzedInChapter;
    public string localNotificationTitleKey;
    public string localNotificationMessageKey;
}
	
}
