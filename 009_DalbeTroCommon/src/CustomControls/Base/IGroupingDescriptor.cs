/*
 * Supplies a function mapping an item to the key it is grouped under.
 */
using System;

namespace DalbeTro.Common.CustomControls.Base
{
    public interface IGroupingDescriptor
    {
        Func<object, object> KeyExtractor { get; }
    }
}
