/*
 * Serializable record of one level slot: its level index, its local position, its owning
 * controller, and the button currently shown for it. Instantiate asks the controller for a button
 * only when none is held. Destroy hands the button back to the controller by Index and then clears
 * the reference. The button and the spawn focus live in unserialized fields, so a loaded holder
 * starts with no button.
 */
using System;
using UnityEngine;

namespace GarraVel.LevelSelection
{
    [Serializable]
    public class LevelButtonHolder : ILevelButtonHolder
    {
        [SerializeField] private int index;
        [SerializeField] private Vector2 position;
        [SerializeField] private LevelButtonsController levelButtonsController;

        private ILevelButtonSpawnFocus spawnFocus;
        private LevelButton target;

        public LevelButtonHolder(LevelButtonsController levelButtonsController, int index, Vector2 position)
        {
            this.levelButtonsController = levelButtonsController;
            this.index = index;
            this.position = position;
        }

        public LevelButtonHolder(LevelButton levelButton, LevelButtonsController levelButtonsController, int index, Vector2 position)
        {
            this.levelButtonsController = levelButtonsController;
            this.target = levelButton;
            this.index = index;
            this.position = position;
        }

        public Vector2 Position
        {
            get { return position; }
        }

        public int Index
        {
            get { return index; }
        }

        /// <summary>
        /// Passes this slot's index to the focus. UnsetSpawnFocus must follow a SetSpawnFocus,
        /// because it dereferences the stored focus.
        /// </summary>
        public virtual void SetSpawnFocus(ILevelButtonSpawnFocus spawnFocus)
        {
            this.spawnFocus = spawnFocus;
            this.spawnFocus.SetIndex(index);
        }

        public virtual void UnsetSpawnFocus()
        {
            spawnFocus.Reset();
            spawnFocus = null;
        }

        public virtual ILevelButton Target
        {
            get { return target; }
        }

        public virtual void CleanTarget()
        {
            target = null;
        }

        public virtual bool IsInstantiated
        {
            get
            {
                return target != null;
            }
        }

        public virtual void Instantiate()
        {
            if (target != null)
            {
                return;
            }
            target = levelButtonsController.CreateLevelButton(position, index);
        }

        /// <summary>
        /// The controller looks the holder up by Index in its own list, so Index must match this
        /// holder's position in that list.
        /// </summary>
        public virtual void Destroy()
        {
            if (target == null)
            {
                return;
            }
            levelButtonsController.DestroyLevelButton(Index);
            CleanTarget();
        }
    }
}
