/*
 * Gives each MonoBehaviour subtype T one shared component, reached through the static instance
 * property. That component is the first T to run Awake, an existing T found in the scene, or a new
 * GameObject created on demand. Init runs on it once, guarded by the initialized flag, and later T
 * components destroy themselves in Awake. Static fields belong to each closed generic type, so
 * every T has its own self and applicationQuit.
 */
using System;
using UnityEngine;

namespace GarraVel
{
  /* Generic Singleton class which can be used by any class which inherits the MonoBehavior class */
  public abstract class MonoSingleton<T> : MonoBehaviour
    where T : MonoSingleton<T>
  {
    public bool dontDestroyOnLoad = false;
    protected MonoSingleton()
    { }

    protected static T self = null;
    public static T tryInstance
    {
      get { return self; }
    }
    public static T instance
    {
      get
      {
        if (self == null)
        {

          if (applicationQuit && Application.isPlaying == true)
          {
            return null; // do not allow to access singleton if application stopped playing and will be closed
          }
          self = FindObjectOfType(typeof(T)) as T;
          if (self == null)
          {
            Debug.Log("Creating instance of " + typeof(T));
            self = new GameObject("Instance of " + typeof(T), typeof(T)).GetComponent<T>();
            if (self == null)
              Debug.LogError("Problem during the creation of " + typeof(T));
            else
              self.gameObject.name = typeof(T).Name;
          }
          // self is set before Init runs, so an Init that reads instance, as the base Init does,
          // gets this object back instead of recursing.
          if (!self.initialized)
          {
            self.initialized = true;
            self.Init();
          }
        }
        return self;
      }
    }
    private bool initialized = false;

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private static void GetInstanceDebug()
    {
      var isBeingDestroyed = Environment.StackTrace.Contains("OnDestroy");
      var isBeingDisabled = Environment.StackTrace.Contains("OnDisable");
      string message = "Trying to access instance of " + typeof(T).Name + " but instance has been destroyed and can not be obtained again because application quits.";
      if (isBeingDestroyed)
        return;

      if (isBeingDisabled)
        return;
    }

    private void Awake()
    {
      if (self == null)
      {
        self = this as T;
      }
      else if (self != this)
      {
        // Only the duplicate component is destroyed; its GameObject stays in the scene.
        Destroy(this);
        return;
      }

      if (!initialized)
      {
        initialized = true;
        Init();
      }
    }
    public virtual void Init()
    {
      if (dontDestroyOnLoad)
      {
        // DontDestroyOnLoad acts on the GameObject holding the component, keeping it across scene
        // loads.
        DontDestroyOnLoad(MonoSingleton<T>.instance);
      }
    }

    protected virtual void OnApplicationQuit()
    {
      self = null;
      applicationQuit = true;
    }

    protected virtual void OnApplicationQuitInterrupt()
    {
      if (self == null)
      {
        self = this as T;
      }
      applicationQuit = false;
    }

    /// <summary>
    /// Destroys only the component, then clears the reference so the next instance access searches
    /// the scene or creates a new object again.
    /// </summary>
    public static void DestroyInstance()
    {
      if (self != null)
        Destroy(self);
      self = null;
    }

    static bool applicationQuit = false;

    public static bool exists
    {
      get
      {
        return self != null;
      }
    }
  }
}
