/*
 * Maps a level index to that level's difficulty, as an integer.
 */
namespace GarraVel.LevelSelection
{
    public interface ILevelDiffucultyProvider
    {
        int GetLevelDifficulty(int levelIndex);
    }
}
