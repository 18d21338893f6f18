/*
 * Signature of LevelClicked handlers; each receives the LevelButton the event concerns.
 */
namespace GarraVel.LevelSelection
{
    public delegate void LevelButtonEventHandler(LevelButton levelButton);
}
