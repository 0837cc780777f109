namespace DalbeTro.Pages.Health.InputPanels.PanelParts
{
    /// <summary>
    /// Which training offer message the learn tab shows; General when no other case matches.
    /// </summary>
    public enum OfferMessageTypeEnum
    {
        General,
        BabyNotBorn,
        NewBaby
    }
}
