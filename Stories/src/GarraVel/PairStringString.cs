/*
 * Closes Pair over a string key and a string value as a non-generic type.
 */
using System;
using UnityEngine;

namespace GarraVel
{
  [Serializable]
  public class PairStringString : Pair<string, string>
  { }
}
