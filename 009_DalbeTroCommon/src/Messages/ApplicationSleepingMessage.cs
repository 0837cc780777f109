/*
 * A message type with no fields, so receivers get information only from its type.
 */
using System.Diagnostics.CodeAnalysis;

namespace DalbeTro.Common.Messages
{
    [ExcludeFromCodeCoverage]
    public class ApplicationSleepingMessage
    {
        public ApplicationSleepingMessage()
        {
        }
    }
}
