/*
 * Extension methods that invoke each non-null action in a list or set in turn, and do nothing for
 * a null collection.
 */
using System;
using System.Collections.Generic;

namespace GarraVel
{
    public static class ActionExtensions
    {
        public static void ExecuteAll(this List<Action> actions)
        {
            if (actions != null)
            {
                // Count is read once before the loop, so actions appended by a running action are
                // not invoked in this pass.
                for (int i = 0, n = actions.Count; i < n; ++i)
                {
                    var action = actions[i];
                    if (action != null)
                    {
                        action();
                    }
                }
            }
        }

        public static void ExecuteAll(this HashSet<Action> actions)
        {
            if (actions != null)
            {
                foreach (var action in actions)
                {
                    if (action != null)
                    {
                        action();
                    }
                }
            }
        }
    }
}
