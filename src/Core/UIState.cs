namespace Core
{
    /// <summary>
    /// States of the card HUD; CardUI.SetState shows and hides its panels for each.
    /// </summary>
    public enum UIState
    {
        None,
        Placing,
        Battle,
        Shop,
        Dragging,
        DeckPreview,
        Merchant,
        Diplomat,
        Destroy,
        Policy,
        // After a lost life the run goes on to the deck's shop, as a won wave does.
        DeckState = Shop
    }
}
