/*
 * Filters characters typed into a Unity InputField. Awake copies the mask strings into character
 * sets and hooks onValidateInput, and HandleOnValidateInput then drops a character by returning
 * '\0'. The checks run in a fixed order (blacklist, whitelist, line breaks, control characters,
 * extra whitespace, non-ASCII), and the first one that matches rejects the character.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace GarraVel
{
  public class InputFieldFilter : MonoBehaviour
  {
    private const char ZERO = '\0';

    [SerializeField] private InputField inputField;
    [SerializeField] private bool filterNewLineAndCarriageReturn;
    [SerializeField] private bool filterNonPrintable;
    [SerializeField] private bool trimWhiteChars;
    [SerializeField] private bool onlyASCII;
    [SerializeField] private string blackMask = string.Empty;
    [SerializeField] private string whiteMask = string.Empty;
    /// <summary>
    /// Filled only in Awake, so later edits to the masks are ignored; an empty set turns its check
    /// off.
    /// </summary>
    private HashSet<char> blackSet = new HashSet<char>();
    private HashSet<char> whiteSet = new HashSet<char>();

    private void Awake()
    {
      // If there is no InputField here either, an error is logged and no filtering is attached.
      if (inputField == null)
      {
        inputField = GetComponent<InputField>();
      }
      if (inputField == null)
      {
        Debug.LogError("inputField is null in " + name);
        return;
      }

      if (!string.IsNullOrEmpty(blackMask))
      {
        foreach (var c in blackMask)
        {
          blackSet.Add(c);
        }
      }
      if (!string.IsNullOrEmpty(whiteMask))
      {
        foreach (var c in whiteMask)
        {
          whiteSet.Add(c);
        }
      }

      inputField.characterValidation = InputField.CharacterValidation.None;
      inputField.onValidateInput += HandleOnValidateInput;
    }

    private char HandleOnValidateInput(string text, int charIndex, char addedChar)
    {
      if (blackSet.Count > 0 && blackSet.Contains(addedChar))
      {
        return ZERO;
      }
      if (whiteSet.Count > 0 && !whiteSet.Contains(addedChar))
      {
        return ZERO;
      }

      if (filterNewLineAndCarriageReturn)
      {
        if (addedChar == '\n' || addedChar == '\r')
        {
          return ZERO;
        }
      }

      if (filterNonPrintable)
      {
        // Covers control codes 0x00 to 0x1F, which include tab and line breaks, and DEL 0x7F.
        if (addedChar <= 0x1F || addedChar == 0x7F)
        {
          return ZERO;
        }
      }

      if (trimWhiteChars && IsWhite(addedChar))
      {
        // Whitespace at the start, or right after other whitespace, is dropped, so runs collapse
        // to one; e.g. "ab " plus a space at index 3 is rejected.
        if (charIndex == 0 || IsWhite(text[charIndex - 1]))
        {
          return ZERO;
        }
      }

      if (onlyASCII && addedChar > 0x7F)
      {
        return ZERO;
      }

      return addedChar;
    }

    private bool IsWhite(char ch)
    {
      return ch == ' ' || ch == '\t' || ch == '\n' || ch == '\r';
    }
  }
}
