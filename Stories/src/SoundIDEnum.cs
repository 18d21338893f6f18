using System;
using UnityEngine;

/// <summary>
/// Used to play sounds based on an enumerator.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Enum)]
public class SoundIDEnum : PropertyAttribute
{
}
