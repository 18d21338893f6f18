/*
 * Abstract base for tutorial panels; Initialize does nothing unless a subclass overrides it.
 */
using GarraVel;
using UnityEngine;

public abstract class TutorialPanel : MonoBehaviour
{
    public virtual void Initialize(GameComponents components)
    {
        
    }
}
