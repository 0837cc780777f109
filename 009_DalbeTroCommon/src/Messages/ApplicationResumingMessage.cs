/*
 * A message whose only data is a read-only flag, fixed by the constructor, holding the
 * calledFromOnStart value the sender passed.
 */
using System.Diagnostics.CodeAnalysis;

namespace DalbeTro.Common.Messages
{
    [ExcludeFromCodeCoverage]
    public class ApplicationResumingMessage
    {
        public bool CalledFromOnStart { get; }

        public ApplicationResumingMessage(bool calledFromOnStart)
        {
            CalledFromOnStart = calledFromOnStart;
        }
    }
}
