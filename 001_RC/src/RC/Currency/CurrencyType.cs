namespace RC.Currency
{
    /// <summary>
    /// The game's currencies. The names are saved and sent as text ("Currency_COINS", "acc_COINS",
    /// the config's "currency" values), so they must not be renamed.
    /// </summary>
    public enum CurrencyType
    {
        COINS,
        CRYSTALS,
        TOKENS,
        TICKET,
        CANDY
    }
}
