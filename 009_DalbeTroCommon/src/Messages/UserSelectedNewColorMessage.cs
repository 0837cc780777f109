/*
 * A message carrying a color as a plain string, fixed at construction and stored exactly as given,
 * without parsing or checks.
 */
using System.Diagnostics.CodeAnalysis;

namespace DalbeTro.Common.Messages
{
    [ExcludeFromCodeCoverage]
    public class UserSelectedNewColorMessage
    {
        public string Color { get; }

        public UserSelectedNewColorMessage(string color)
        {
            Color = color;
        }
    }
}
