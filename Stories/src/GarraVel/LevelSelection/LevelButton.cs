/*
 * Drives one level-selection button: its label, difficulty image, rank marker, interactability and
 * lock state. Lock visuals go through an ILevelButtonAnimation found on the same GameObject.
 * SwitchLock sets both the lock flag and the button's interactability, while Lock and Unlock
 * without a handler change only the visuals. The animated Unlock applies SwitchLock only after the
 * animation completes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GarraVel.LevelSelection
{
    [RequireComponent(typeof(Button))]
    public class LevelButton : MonoBehaviour, ILevelButton
    {
        private ILevelButtonAnimation _animController;

        [SerializeField] private Button button;

        [SerializeField] private GameObject[] imageMain;
        [SerializeField] private GameObject[] levelRanks;
        [SerializeField] private Text lvlIndex;

        protected bool _isLocked = true;
        private int index = -1;

        /// <summary>
        /// Looked up lazily and cached once found; while the GameObject has no
        /// ILevelButtonAnimation it stays null and the lookup repeats on each access.
        /// </summary>
        public ILevelButtonAnimation AnimController
        {
            get
            {
                if (_animController == null)
                {
                    _animController = GetComponent<ILevelButtonAnimation>();
                }

                return _animController;
            }
        }

        /// <summary>
        /// levelNumber is one-based: level 5 gives Index 4 and the label "5".
        /// </summary>
        public virtual void SetLevelNumber(int levelNumber, int difficulty)
        {
            index = levelNumber - 1;
            lvlIndex.text = "" + levelNumber;
            SetDifficulty(difficulty);
        }

        public virtual void SwitchLock(bool isUnlocked)
        {
            _isLocked = !isUnlocked;
            if (_isLocked)
            {
                Interactable = false;
                AnimController.LockImplicit();
            }
            else
            {
                Interactable = true;
                AnimController.UnlockImplicit();
            }
        }

        public virtual bool Interactable
        {
            get { return button.interactable; }
            set { button.interactable = value; }
        }

        /// <summary>
        /// rank is one-based: rank 3 shows only levelRanks[2], and rank 0 or anything above the
        /// array length hides them all.
        /// </summary>
        public virtual void SetLevelRank(int rank)
        {
            for (int i = 0; i < levelRanks.Length; i++)
            {
                GameObject go = levelRanks[i];
                bool toShow = rank - 1 == i;
                go.SetActive(toShow);
            }
        }

        public Button Button
        {
            get { return button; }
        }

        public virtual bool IsLocked { get { return _isLocked; } }

        /// <summary>
        /// Plays only the immediate unlock visual; IsLocked and Interactable keep their values.
        /// </summary>
        public virtual void Unlock()
        {
            UnlockSilently();
        }

        public virtual void Lock()
        {
            LockSilently();
        }

        /// <summary>
        /// SwitchLock runs inside the completion callback, so IsLocked stays true while the
        /// animation plays; the handler may be null.
        /// </summary>
        public virtual void Unlock(Action onCompleteHandler)
        {
            AnimController.Unlock(() =>
            {
                SwitchLock(true);
                onCompleteHandler?.Invoke();
            });
        }

        /// <summary>
        /// difficulty is a zero-based index into imageMain. Only that image is shown, and null
        /// entries are skipped.
        /// </summary>
        protected virtual void SetDifficulty(int difficulty)
        {
            for (int i = 0, l = imageMain.Length; i < l; i++)
            {
                GameObject img = imageMain[i];
                if (img)
                {
                    img.SetActive(i == difficulty);
                }
            }
        }

        protected virtual void UnlockSilently()
        {
            AnimController.UnlockImplicit();
        }

        protected virtual void LockSilently()
        {
            AnimController.LockImplicit();
        }

        public virtual int Index
        {
            get { return index; }
        }
    }
}
