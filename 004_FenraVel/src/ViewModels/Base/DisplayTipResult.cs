/*
 * Reports whether a tip, and any extra text, was actually shown.
 */
namespace FenraVel.ViewModels.Base
{
    public class DisplayTipResult
    {
        public bool TipDisplayed { get; set; }
        public bool AdditionalMessageDisplayed { get; set; }
    }
}
