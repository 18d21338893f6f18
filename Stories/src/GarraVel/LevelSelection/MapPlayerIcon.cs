/*
 * Map marker for the player that delegates every call to its serialized MovingObject, so path
 * setup, placement and animated movement all happen there. The ChangedWaypoint accessors attach
 * and detach handlers directly on that object's event, so they fire whenever MovingObject raises
 * it. movingObject must be assigned before any member is used.
 */
using SWS;
using UnityEngine;

namespace GarraVel.LevelSelection
{
    public class MapPlayerIcon : MonoBehaviour, IUserIcon, IMovable
    {
        [SerializeField]
        protected MovingObject movingObject;

        public event ChangedWaypointHandler ChangedWaypoint
        {
            add
            {
                movingObject.ChangedWaypoint += value;
            }
            remove
            {
                movingObject.ChangedWaypoint -= value;
            }
        }

        public virtual void InitWithPathManager(BezierPathManager bezierPathManager)
        {
            movingObject.InitWithPathManager(bezierPathManager);
        }

        public virtual void Set(int levelIndex)
        {
            movingObject.Set(levelIndex);
        }

        public virtual void Move(int targetLevelIndex, DG.Tweening.TweenCallback onTweenCompleteHandler)
        {
            movingObject.Move(targetLevelIndex, onTweenCompleteHandler);
        }

        public virtual int CurWaypointIndex
        {
            get
            {
                return movingObject.CurWaypointIndex;
            }
        }

    }

}
