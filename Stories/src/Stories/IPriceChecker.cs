namespace Stories
{
    /// <summary>
    /// Lets dialog boxes check premium prices against the player's diamonds.
    /// </summary>
    public interface IPriceChecker
    {
        bool CanAfford(int price);
        int GetTotalCurrency();
    }
}
