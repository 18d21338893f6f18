/*
 * Defines the event that reports achievement progress. It carries a name taken from the string
 * constants, the book state it concerns and an optional token name, and passes the cancel and
 * logging flags through to the GarraVel Event base.
 */
using GarraVel;

namespace Stories
{
public class AchievementEvent : Event
{

    public const string CHAPTER_COMPLETED = "CHAPTER_COMPLETED";
    public const string BOOK_COMPLETED = "BOOK_COMPLETED";
    public const string FACEBOOK_LOGIN = "FACEBOOK_LOGIN";
    public const string BOOKMARK_PLACED = "BOOKMARK_PLACED";
    public const string SNIPPET_UNLOCKED = "SNIPPET_UNLOCKED";
    public const string SNIPPET_TOKEN_UNLOCKED = "SNIPPET_TOKEN_UNLOCKED";
    public const string PREMIUM_CHOICE_SELECTED = "PREMIUM_CHOICE_SELECTED";

    public BookGameStateData book {get; protected set;}
    public string tokenName {get; protected set;}

    public AchievementEvent(string name, BookGameStateData book, string tokenName, bool cancelable = false, bool dontLog = false) : base(name, cancelable, dontLog)
    {
        this.book = book;
        this.tokenName = tokenName;
    }
}
}
