/*
 * Change-notifying holder for four font-family name strings: regular, medium and bold labels plus
 * a regular value. Unlike the other setting models here, it carries no data contract attributes.
 */
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting
{
    /// <summary>
    /// Derives from CustomModelBase rather than the WithReference base that the serialized models
    /// use.
    /// </summary>
    public class FontFamilies : CustomModelBase
    {
        private string _labelRegular;
        private string _labelMedium;
        private string _labelBold;
        private string _valueRegular;

        public string LabelRegular
        {
            get { return _labelRegular; }
            set
            {
                // The early return on equal contents keeps redundant assignments from raising
                // PropertyChanged; for example, setting the same name twice notifies only once.
                if (value == _labelRegular)
                {
                    return;
                }

                _labelRegular = value;
                RaisePropertyChanged("LabelRegular");
            }
        }

        public string LabelMedium
        {
            get { return _labelMedium; }
            set
            {
                if (value == _labelMedium)
                {
                    return;
                }

                _labelMedium = value;
                RaisePropertyChanged("LabelMedium");
            }
        }

        public string LabelBold
        {
            get { return _labelBold; }
            set
            {
                if (value == _labelBold)
                {
                    return;
                }

                _labelBold = value;
                RaisePropertyChanged("LabelBold");
            }
        }

        public string ValueRegular
        {
            get { return _valueRegular; }
            set
            {
                if (value == _valueRegular)
                {
                    return;
                }

                _valueRegular = value;
                // Raised after the field is stored, so handlers that read ValueRegular see the new
                // value.
                RaisePropertyChanged("ValueRegular");
            }
        }
    }
}
