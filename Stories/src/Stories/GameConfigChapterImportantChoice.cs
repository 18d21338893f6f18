/*
 * Names one important choice of a chapter by id, along with its possible texts.
 */
using System;

namespace Stories
{    


[Serializable]
public class GameConfigChapterImportantChoice
{
    public string choiceId;
    public string[] choiceTexts;
}
	
}
