/*
 * Describes one navigation menu entry: display text and image, a target page or action, an
 * ordering rank and type identifiers. It implements INotifyPropertyChanged directly, but only
 * IsTimerRunning, ShowUpgradeLock and NewItemCount raise notifications. The rest are plain
 * auto-properties, so a binding to them will not refresh if they change after the item is shown.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FenraVel.Contracts.Services.Stores;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Enums;

namespace FenraVel.Models.Setting
{
    public class MenuItem : INotifyPropertyChanged
    {
        private bool _isTimerRunning;
        private bool _showUpgradeLock;

        public string DisplayName { get; set; }
        public string DisplayImage { get; set; }
        public string DisplayGlyph { get; set; }
        public string GoToPage { get; set; }
        public Action MenuItemAction { get; set; }
        public int Rank { get; set; }
        public MenuItemTypes MenuItemType { get; set; }
        public ValidMenuItems MenuItemId { get; set; }
        public ActivityType ActivityType { get; set; }
        public Type TypeOfActivity { get; set; }
        public bool ShowDisplayImage { get; set; }

        public bool IsTimerRunning
        {
            get { return _isTimerRunning; }
            set
            {
                if (_isTimerRunning == value)
                {
                    return;
                }
                _isTimerRunning = value;
                RaisePropertyChanged("IsTimerRunning");
            }
        }

        public bool ShowUpgradeLock
        {
            get { return _showUpgradeLock; }
            set
            {
                if (_showUpgradeLock == value)
                {
                    return;
                }
                _showUpgradeLock = value;
                RaisePropertyChanged("ShowUpgradeLock");
            }
        }

        public bool CanHaveEvent { get; set; }
        private int _newItemCount;

        public int NewItemCount
        {
            get { return _newItemCount; }
            set
            {
                if (value == _newItemCount)
                {
                    return;
                }
                _newItemCount = value;
                RaisePropertyChanged("NewItemCount");
            }
        }

        /// <summary>
        /// Derived on each read from TypeOfActivity and raises no notification, so a binding will
        /// not update when TypeOfActivity is reassigned.
        /// </summary>
        public bool IsActivityWithStore => TypeOfActivity != null;
        public override string ToString()
        {
            // Controls that display items through ToString show DisplayName; a null name yields
            // null.
            return DisplayName;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
