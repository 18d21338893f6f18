/*
 * Describes a promo entry. GameConfig.Init sorts promos by position, and action defaults to going
 * to a book.
 */
using System;

namespace Stories
{
    
[Serializable]
public class GameConfigPromo
{
    public const string ACTION_GO_TO_BOOK = "GO_TO_BOOK";
    public const string ACTION_SEND_STORY = "SEND_STORY";

    public string url;
    public int position;
    public string bookId;
    public string action = ACTION_GO_TO_BOOK;
}

}
