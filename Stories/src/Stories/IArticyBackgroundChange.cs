namespace Stories
{
    /// <summary>
    /// A flow node that changes the background (and possibly the music) when entered.
    /// </summary>
    public interface IArticyBackgroundChange
    {
        string GetBackgroundId();
        float GetBackgroundPart();
        bool IsMainBackground();
        BackgroundEffect GetBackgroundEffect();
        float GetBackgroundEffectValue();
        BackgroundTransitionType GetTransitionType();
        float GetAnimationTime();
        bool IsPanAnimation();
        float GetPanPart();
        string GetMusic();
    }
}
