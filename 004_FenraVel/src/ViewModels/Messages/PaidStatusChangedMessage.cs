/*
 * Carries the add-on features that go with a changed paid status, set once through the
 * constructor.
 */
using FenraVel.Common.PCL.Models.Setting;

namespace FenraVel.ViewModels.Messages
{
    public class PaidStatusChangedMessage
    {
        public PaidStatusChangedMessage(AddOnFeatures addOnFeatures)
        {
            AddOnFeatures = addOnFeatures;
        }

        public AddOnFeatures AddOnFeatures { get; set; }
    }
}
