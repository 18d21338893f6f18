/*
 * Holds the data for one selectable option in a dialog box; it has no behavior beyond its two
 * constructors, which fill different subsets of the fields.
 */
using UnityEngine;

namespace Stories
{
public class BoxDialogOption
{
    public string text;
	public string locaKey;
	public string localizedText;
    public string premiumChoiceName;
    public int cost;
    public string id;
    public bool isPremium;
	public int contextualCurrency;
	public RectTransform tokenAnchor;
	public string choiceAction;
	public bool isDefaultTimedChoice;

	public string itemName;

	/// <summary>
	/// Builds a text option: text and locaKey are set, while itemName, localizedText and
	/// tokenAnchor stay null for later code to fill.
	/// </summary>
	public BoxDialogOption(string text, string locaKey, string premiumChoiceName, int cost, bool isPremium, int contextualCurrency, string id, string choiceAction, bool isDefaultTimedChoice)
	{
		this.text = text;
		this.locaKey = locaKey; 
		this.cost = cost; 
        this.premiumChoiceName = premiumChoiceName; 
		this.id = id;
		this.isPremium = isPremium; 
		this.contextualCurrency = contextualCurrency;
		this.choiceAction = choiceAction;
		this.isDefaultTimedChoice = isDefaultTimedChoice;
	}

	/// <summary>
	/// Builds an item option: itemName takes the place of text and locaKey, which stay null, and
	/// contextualCurrency stays 0.
	/// </summary>
	public BoxDialogOption(string itemName, string id, string premiumChoiceName, int cost, bool isPremium, string choiceAction, bool isDefaultTimedChoice)
	{
		this.itemName = itemName;
		this.id = id;
		this.premiumChoiceName = premiumChoiceName;
		this.cost = cost;
		this.isPremium = isPremium;
		this.choiceAction = choiceAction;
		this.isDefaultTimedChoice = isDefaultTimedChoice;
	}
}
}
