/*
 * Generic key-value holder whose public fields Unity can serialize.
 */
using System;
using UnityEngine;

namespace GarraVel
{
  [Serializable]
  public class Pair<TKey, TValue>
  {
    public TKey Key;
    public TValue Value;
  }
}
