/*
 * Shows one direct child at a time: ToggleNext hides every child and shows the one after the
 * active child, wrapping to the first, and can walk the siblings backwards; SwitchAll sets all
 * children to the same state. Children are read again on each call, so no state is kept between
 * calls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel
{
    public class GameObjectsSwitch : MonoBehaviour
    {
        private GameObject[] GetGameObjects()
        {
            var objs = new GameObject[transform.childCount];
            for (int i = 0; i < transform.childCount; i++)
            {
                objs[i] = transform.GetChild(i).gameObject;
            }
            return objs;
        }

        public void ToggleNext(bool backwards = false)
        {
            // needTurnOn means the previous child was active, so the current child is the one to
            // show.
            var somethingTurnedOn = false;
            var needTurnOn = false;
            var children = new List<GameObject>(GetGameObjects());
            if (children.Count == 0)
            {
                Debug.Log(Debugging.DebugName.GetDebugName(this) + "ToggleNext, no childs!");
                return;
            }
            if (backwards)
            {
                children.Reverse();
            }
            foreach (var child in children)
            {
                if (needTurnOn)
                {
                    needTurnOn = false;
                    somethingTurnedOn = true;
                    child.gameObject.SetActive(true);
                    continue;
                }
                if (child.activeSelf)
                {
                    needTurnOn = true;
                }
                child.gameObject.SetActive(false);
            }
            // Reached when the active child was last or no child was active; e.g. three children
            // with the third active end with only the first shown. After Reverse, children[0] is
            // the last sibling.
            if (!somethingTurnedOn)
            {
                children[0].SetActive(true);
            }
        }

        public void SwitchAll(bool enabled)
        {
            var children = GetGameObjects();
            if (children.Length == 0)
            {
                Debug.Log(Debugging.DebugName.GetDebugName(this) + "ToggleNext, no childs!");
                return;
            }
            foreach (var child in children)
            {
                child.SetActive(enabled);
            }
        }
    }
}
