/*
 * Describes one collectible token of a book, which GameConfigBookDefinition.GetToken finds by
 * tokenItemName.
 */
using System;

namespace Stories
{
    
[Serializable]  
public class GameConfigBookToken
{
    public string tokenItemName;
    public int tokenCount;
    public string characterName;
    public string characterFullName;
    public string characterIconId;
    public string tokenColor;
    public string bannerId; 

}
	
}
