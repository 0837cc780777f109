/*
 * Names one reporting group and lists the pick-list values counted in it as plain strings. Both
 * are data members with guarded setters.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.Reporting
{
    /// <summary>
    /// A named group of pick-list values that reports count together.
    /// </summary>
    [DataContract(Name = "ReferenceDataReportingGroup", Namespace = "http://FenraVel.example/FenraVel")]
    public class ReferenceDataReportingGroup : CustomModelBase
    {
        private string _groupName;
        private ObservableCollection<string> _items;

        [DataMember]
        public string GroupName
        {
            get { return _groupName; }
            set
            {
                if (_groupName == value) return;
                _groupName = value;
                RaisePropertyChanged(nameof(GroupName));
            }
        }

        [DataMember]
        public ObservableCollection<string> Items
        {
            // Never null on read, because an empty list is created on demand. Items are stored as
            // given, so duplicates, or values shared with another group, are not rejected here.
            get { return _items ?? (_items = new ObservableCollection<string>()); }
            set
            {
                if (_items == value) return;
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }
    }
}
