/*
 * Creates and recycles level buttons from one prefab through a GameObjectPool on the same
 * GameObject, and keeps the serialized list of slot holders. Holders call CreateLevelButton and
 * DestroyLevelButton. Creation places the button, sets its sibling order, number, difficulty and
 * click handler, then raises LevelButtonCreated. Instantiated fires only when the pool builds a
 * new object, while LevelClicked fires on each click of a placed button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace GarraVel.LevelSelection
{
    public class LevelButtonsController : MonoBehaviour, ILevelButtonsController
    {
        public List<LevelButtonHolder> levelButtonHolders;
        /// <summary>
        /// Must be set before any button is created, because CreateLevelButton asks it for each
        /// level's difficulty.
        /// </summary>
        public ILevelDiffucultyProvider levelDiffProvider { get; set; }

        [SerializeField] private LevelButton levelButtonPrefab;

        public event LevelButtonEventHandler Instantiated;
        public event LevelButtonEventHandler LevelButtonCreated;
        public event LevelButtonEventHandler LevelClicked;
        public event Action Enabled;

        public int Count
        {
            get
            {
                return levelButtonHolders.Count;
            }
        }

        /// <summary>
        /// An index past the end is logged and then still used, so the list indexer throws;
        /// negative indexes are not logged.
        /// </summary>
        public ILevelButtonHolder GetHolder(int index)
        {
            if (index >= levelButtonHolders.Count)
            {
                Debug.LogError("Missing holder for index = " + index);
            }
            return levelButtonHolders[index];
        }

        private GameObjectPool pool;

        public GameObjectPool Pool
        {
            get
            {
                // Created on first access and prepared for 30 instances of the prefab parented
                // under this transform, each one built through CreateInstance.
                if (pool == null)
                {
                    pool = gameObject.GetOrCreateComponent<GameObjectPool>();
                    pool.PreparePoolForPrefab(levelButtonPrefab.gameObject, 30, transform, CreateInstance);
                }
                return pool;
            }
        }

        private GameObject CreateInstance(GameObject prefab)
        {
            var instanceGO = GameObject.Instantiate(prefab, this.transform);
            if (Instantiated != null)
            {
                var lb = instanceGO.GetComponent<LevelButton>();
                Instantiated(lb);
            }

            return instanceGO;
        }

        public LevelButton CreateLevelButton(Vector2 localPos, int levelIndex)
        {
            LevelButton newLevelButton = this.Pool.GetInstance(levelButtonPrefab.gameObject, transform, CreateInstance).GetComponent<LevelButton>();
            // The sibling index becomes that of the last child whose local y is at or above the
            // new position, or 0 when there is none, so draw order follows vertical position.
            int i = 0;
            for (int j = 0, lim = this.transform.childCount; j < lim; j++)
            {
                var x = transform.GetChild(j);
                var p = x.localPosition;
                if (p.y >= localPos.y)
                {
                    i = j;
                }
            }
            newLevelButton.transform.SetSiblingIndex(i);
            newLevelButton.transform.localPosition = localPos;
            newLevelButton.transform.localScale = levelButtonPrefab.transform.localScale;
            // Pooled buttons keep listeners from their earlier use, so the old ones are cleared
            // before the click handler is attached.
            newLevelButton.Button.onClick.RemoveAllListeners();
            newLevelButton.Button.onClick.AddListener(delegate
            {
                if (LevelClicked != null)
                {
                    LevelClicked(newLevelButton);
                }
            });
            // levelIndex is zero-based: index 6 becomes level 7, and the object is named
            // Level_007.
            int num3 = levelIndex + 1;
            int difficulty = this.levelDiffProvider.GetLevelDifficulty(num3);
            newLevelButton.SetLevelNumber(num3, difficulty);
            newLevelButton.gameObject.name = $"Level_{num3:D3}";

            if (LevelButtonCreated != null)
            {
                LevelButtonCreated(newLevelButton);
            }
            return newLevelButton;
        }

        /// <summary>
        /// Returns the button to the pool but leaves the holder's reference set;
        /// LevelButtonHolder.Destroy clears it afterwards.
        /// </summary>
        public void DestroyLevelButton(int levelIndex)
        {
            if (!levelButtonHolders[levelIndex].IsInstantiated) return;
            var holder = levelButtonHolders[levelIndex];
            this.Pool.ReturnInstance((holder.Target as LevelButton).gameObject);
        }

        protected void OnEnable()
        {
            if (Enabled != null)
            {
                Enabled();
            }
        }
    }
}
