/*
 * Wraps a MenuItem with a selection flag for selectable menu lists. IsSelected raises a change
 * notification only when its value actually changes, while MenuItem is a plain property.
 */
using FenraVel.Models.Base;
using FenraVel.Models.Setting;

namespace FenraVel.ViewModels.SelectableData
{
    public class SelectableMenuItem : CustomModelBase
    {
        /// <summary>
        /// Both arguments are optional, so the default is an unselected wrapper with no menu item.
        /// </summary>
        public SelectableMenuItem(MenuItem menuItem = null, bool isSelected = false)
        {
            MenuItem = menuItem;
            IsSelected = isSelected;
        }
        
        #region Private Variables
        private bool _isSelected;
        #endregion

        #region Public Properties
        public bool IsSelected  
        {
                  get { return _isSelected; }
                  set
                  {
                    if (_isSelected == value) return;
                    _isSelected = value; 
                    RaisePropertyChanged("IsSelected");
                  }
           }
        public MenuItem MenuItem{ get; set; }
        #endregion
    }
}
