using UnityEngine;

namespace GarraVel.LevelSelection
{
    /// <summary>
    /// The place of one level on the map; its button is created only while it is near the focus.
    /// </summary>
    public interface ILevelButtonHolder
    {
        Vector2 Position { get; }

        bool IsInstantiated { get; }

        void SetSpawnFocus(ILevelButtonSpawnFocus spawnFocus);

        void UnsetSpawnFocus();

        void Instantiate();

        void Destroy();
    }
}
