/*
 * Supplies a grouping key equal to each item's GroupName. The direct cast requires every item to
 * be a GroupableSelectableMenuItem.
 */
using DalbeTro.Common.CustomControls.Base;
using FenraVel.ViewModels.Settings;
using System;

namespace DalbeTro.Common.Resources.GroupingDescriptors
{
    public class GroupNameDescriptor : IGroupingDescriptor
    {
        public Func<object, object> KeyExtractor { get { return _keyExtractor; } }
        private static readonly Func<object, object> _keyExtractor = (a) => ((GroupableSelectableMenuItem)a).GroupName;
    }
}
