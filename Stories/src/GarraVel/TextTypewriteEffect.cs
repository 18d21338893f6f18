/*
 * Reveals a UI Text label one character at a time. SetText stores the full string and StartAnimate
 * resets the clock. Each Update works out the visible count from elapsed time and rewrites the
 * label, hiding the rest inside a fully transparent colour tag. Once the count reaches the length,
 * or ForceFinish runs, the plain text is shown and onComplete fires.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace GarraVel
{
	public class TextTypewriteEffect : MonoBehaviour
	{
		public System.Action onComplete;
	    public float charsPerSecond = 25;
	    public Text label;
	    protected string originalText;
	    protected int currentChar;
	    protected float animationTime;
	    [HideInInspector]
	    public bool paused;
		/// <summary>
		/// A static switch shared by every instance; when set, StartAnimate jumps straight to the
		/// full text.
		/// </summary>
		public static bool DISABLE_EFFECT = false;		
		
		public bool isAnimating { get; protected set; }

		public void SetText(string text, bool autoaAnimate = true)
	    {
	        originalText = text;
	        currentChar = 0;
	        animationTime = 0;
	        isAnimating = false;	        
	        WriteText();
			if(autoaAnimate)
			{ StartAnimate(); }
	    }
	    
		public void StartAnimate()
		{
			currentChar = 0;
			animationTime = 0;
			isAnimating = WriteText();

			if(DISABLE_EFFECT)
			{ ForceFinish(); }
		}
		
	    protected bool WriteText()
	    {	        
	        if (currentChar >= originalText.Length)
	        {
	            label.text = originalText;
				if(onComplete != null)
				{ onComplete(); }
	            return false;
	        }
			
	        // For "Hello" with currentChar 2 this gives "He<color=#ffffff00>llo</color>", so the
	        // hidden tail still takes up its final layout space.
	        string txt = originalText.Insert(currentChar, "<color=#ffffff00>") + "</color>" ;	
			label.text = txt;
			return true;
	    }
	    
	    protected void Update()
	    {
	        if (!isAnimating || paused)
	        { return; }
            
	        animationTime += Time.deltaTime;
	        // At 25 characters per second after 0.1 s, FloorToInt(2.5) makes 2 characters visible.
	        currentChar = Mathf.FloorToInt(charsPerSecond * animationTime);            
	        isAnimating = WriteText();
	    }
		
		public void ForceFinish()
		{
			isAnimating = false;
			label.text = originalText;        
			if (onComplete != null)
			{ onComplete(); }			
		}
	}
}
