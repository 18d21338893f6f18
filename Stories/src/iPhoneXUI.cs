/*
 * Layout adjusters for four screens. Each is a subclass of iPhoneXUIScreen that overrides one hook
 * to move, resize or scale its RectTransforms using inspector-tunable values. The ProcessScreen
 * overrides run the base version first and then apply their own changes. The ContextMenu
 * attributes let each adjustment be run from the inspector in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class iPhoneGameplayBookmarkUI : iPhoneXUIScreen {
	public RectTransform bookmark;

	public float bookmarkHeight = 175f;

	[ContextMenu("Process Layout")]
	public override void ApplyNotch()
    {
        // Keeps the bookmark's x and sets only its anchored y to bookmarkHeight.
        bookmark.anchoredPosition = new Vector2(bookmark.anchoredPosition.x, bookmarkHeight);
    }
}

public class iPhoneXBookViewerUI : iPhoneXUIScreen {
	public RectTransform promoContainer;
	public RectTransform scrollContainer;

	public float PROMO_HEIGHT = 245;
	public float SCROLL_VIEW_TOP = 250f;

	public float OFFSET_MAX = -10f;

	[ContextMenu("Process Layout")]
	public override void ProcessScreen()
    {
        base.ProcessScreen();

        // Both offsets are negated. The promo's bottom edge sits PROMO_HEIGHT below its anchor,
        // and with OFFSET_MAX at -10 the top edge is pushed 10 units above its anchor.
        promoContainer.offsetMin = new Vector2(promoContainer.offsetMin.x, -PROMO_HEIGHT);
		promoContainer.offsetMax = new Vector2(promoContainer.offsetMax.x, -OFFSET_MAX);

		// Moves the scroll area's top edge SCROLL_VIEW_TOP units down from its anchor.
		scrollContainer.offsetMax = new Vector2(scrollContainer.offsetMax.x, -SCROLL_VIEW_TOP);
	}
}

public class iPhoneXChapterOverviewUI : iPhoneXUIScreen
{
	public RectTransform background;

	[Header("Description")]
	public RectTransform description;

	public float descriptionTextPositionHeightMax = 40f;
	public float descriptionTextPositionHeightMin = 0f;

	[Header("Character Portraits")]
	public RectTransform[] characters;
	public RectTransform charactersContainer;

	public float charactersPositionHeight = 95f;

	public float characterScale = 0.8f;

	[Header("Choices")]
	public RectTransform choicesContainer;

	public float choicesScale = 0.8f;

	[Header("Button")]
	public RectTransform button;

	public float buttonScale = 0.8f;
	public float buttonPosition = 90f;

	[ContextMenu("Process Layout")]
	public override void ProcessScreen()
    {
        base.ProcessScreen();

		// The background top offset is fixed at 42 instead of being exposed like the other values.
		background.offsetMax = new Vector2(background.offsetMax.x, 42f);

		description.offsetMax = new Vector2(description.offsetMax.x, descriptionTextPositionHeightMax);
		description.offsetMin = new Vector2(description.offsetMin.x, descriptionTextPositionHeightMin);

		// Scaling keeps z at 1, so only on-screen width and height change.
		charactersContainer.localScale = new Vector3(characterScale, characterScale, 1f);
		charactersContainer.offsetMax = new Vector2(charactersContainer.offsetMax.x, charactersPositionHeight);

		choicesContainer.localScale = new Vector3(choicesScale, choicesScale, 1f);

		button.localScale = new Vector3(buttonScale, buttonScale, 1f);
		button.anchoredPosition = new Vector3(button.anchoredPosition.x, buttonPosition);
	}
}

public class iPhoneXChapterViewerUI : iPhoneXUIScreen              
{
	[Header("Character Tokens")]
	public RectTransform characterTokensContainer;
	public RectTransform background;
	public RectTransform characterBox;

	public Text tokenText;

	public float characterScale = 0.8f;
	public float characterOffset = -60f;
	public float characterHeight = 300f;

	public float backgroundOffsetMax;
	public float characterBoxOffsetMax;
	public int textSize;

	[Header("Bottom Bar")]
	public RectTransform[] bottomButtons;

	public float buttonScale = 0.8f;
	public float buttonPosition = 90f;
	
	[ContextMenu("Process Layout")]
	public override void ProcessScreen()
    {
        base.ProcessScreen();

		// The token block, including background, character box and text, is adjusted only when the
		// token container is assigned. Screens without tokens still get the bottom bar change.
		if (characterTokensContainer != null)
		{
			characterTokensContainer.localScale = new Vector3(characterScale, characterScale, 1f);
			characterTokensContainer.offsetMax = new Vector2(characterTokensContainer.offsetMax.x, characterHeight);

			background.offsetMax = new Vector2(background.offsetMax.x, backgroundOffsetMax);
			characterBox.offsetMin = new Vector2(characterBox.offsetMin.x, characterBoxOffsetMax);

			tokenText.fontSize = textSize;
		}

		// Every bottom button gets the same scale and anchored height.
		foreach (RectTransform button in bottomButtons)
        {
			button.localScale = new Vector3(buttonScale, buttonScale, 1f);
			button.anchoredPosition = new Vector3(button.anchoredPosition.x, buttonPosition);
		}
	}
}
