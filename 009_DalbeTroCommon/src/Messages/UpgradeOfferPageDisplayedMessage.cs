/*
 * A message type with no fields, so a receiver can react only to its type.
 */
using System.Diagnostics.CodeAnalysis;

namespace DalbeTro.Common.Messages
{
    [ExcludeFromCodeCoverage]
    public class UpgradeOfferPageDisplayedMessage
    {
        public UpgradeOfferPageDisplayedMessage()
        {
        }
    }
}
