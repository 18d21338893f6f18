/*
 * Extends a chapter definition with the token, purchase item, tracking and banner ids that
 * character chapters carry.
 */
using System;

namespace Stories
{
[Serializable]
public class GameConfigCharacterChapterDefinition : GameConfigChapterDefinition
{
    public string associatedToken;
    public string chapterBuyItem;
    public string trackingID;
    public string chapterBannerId;
}
	
}
