/*
 * Accumulates wall-clock durations measured between Start and Stop, and reports their average,
 * maximum and total in seconds. InstantiationMeasure uses it to time instantiating each GameObject
 * of a prefab hierarchy one at a time. Start must come before Stop. Reset clears the totals but
 * not the start time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using GarraVel;

public class MeasureTime
{
  double value_max;
  double value_sum;
  double value_amount;
  System.DateTime timeStamp;
  /// <summary>
  /// Zero when nothing has been measured, which avoids a division by zero.
  /// </summary>
  public double average { get { return value_amount == 0 ? 0 : (value_sum / value_amount); } }
  public double maximum { get { return value_max; } }
  public double sum { get { return value_sum; } }

  public void Reset()
  {
    value_max = 0;
    value_sum = 0;
    value_amount = 0;
  }

  public void Start()
  {
    timeStamp = System.DateTime.UtcNow;
  }

  public void Stop()
  {
    double temp = System.DateTime.UtcNow.Subtract(timeStamp).TotalSeconds;

    value_sum += temp;

    if (temp > value_max)
      value_max = temp;

    value_amount += 1;
  }

  /// <summary>
  /// Logs the interval since the last Start, then begins a fresh interval with cleared totals.
  /// </summary>
  public void Checkpoint(object obj, string name, bool useGameLog = false)
  {
    Stop();
    Print(obj, name, useGameLog);
    Reset();
    Start();
  }

  public void Print(object obj, string name, bool useGameLog = false)
  {
    // Seconds are shown as milliseconds, so an average of 0.0123 s prints as 12.3ms.
    string output = obj.GetType().Name + "." + name + " measure average: "
            + (float)(average * 1000) + "ms, max: " + (float)(maximum * 1000) + "ms, sum: " + (float)sum + "s ===";
    if (useGameLog && Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
    {
    }
    else
    {
      Debug.Log(output);
    }
  }

  /// <summary>
  /// An enumerator meant to be stepped once per frame. It first collects one timing action per
  /// GameObject in the prefab hierarchy, runs one action per step, then logs all paths sorted from
  /// slowest to fastest.
  /// </summary>
  public static IEnumerable InstantiationMeasure(GameObject prefab, GameObject parent, string tag)
  {
    yield return null;
    MeasureTime measure = new MeasureTime();
    StringBuilder str = new StringBuilder();
    List<KeyValuePair<string, float>> measures = new List<KeyValuePair<string, float>>();
    Dictionary<string, float> measuresDict = new Dictionary<string, float>();

    List<System.Action> allActions = new List<System.Action>();

    System.Action<GameObject, string> action = null;
    // Declared first and assigned afterwards so the lambda can call itself for each child.
    action = (pre, path) =>
    {
      if (pre)
      {
        // Paths join names from the root, e.g. /Root and /Root/Arm. Siblings with the same name
        // share a path, and their times add up.
        string newPath = path + "/" + pre.name;
        var _pre = pre;
        System.Action c = () =>
        {
          measure.Start();
          var go = _pre.InstantiateWithParent(parent);
          measure.Stop();
          if (measuresDict.ContainsKey(newPath))
            measuresDict[newPath] += (float)measure.average;
          else
            measuresDict.Add(newPath, (float)measure.average);
          // After one Start/Stop pair the average equals that single duration. Reset readies the
          // shared measure for the next action.
          measure.Reset();
          Object.Destroy(go);
          System.GC.Collect();
          System.GC.WaitForPendingFinalizers();
        };
        allActions.Add(c);
        foreach (Transform child in _pre.transform)
          action(child.gameObject, newPath);
      }
    };

    int amount = 1;
    for (int i = 0; i < amount; i++)
      action(prefab, string.Empty);

    yield return null;
    foreach (var f in allActions)
    {
      f();
      yield return null;
    }

    foreach (var item in measuresDict)
      measures.Add(item);

    measures.Sort(CompareMeasures);
    foreach (var measur in measures)
      str.Append((measur.Value / amount).ToString() + " : " + measur.Key + "\n");
    Debug.Log(tag + "\n" + str.ToString());

    yield return null;
  }
  /// <summary>
  /// The arguments are compared in swapped order, which sorts in descending order.
  /// </summary>
  private static int CompareMeasures(KeyValuePair<string, float> pair1, KeyValuePair<string, float> pair2) { return pair2.Value.CompareTo(pair1.Value); }
}
