/*
 * Stores the settings of one background mode as a serializable, change-notifying model. All four
 * values are data members, and each setter ignores an unchanged value.
 */
using System.Runtime.Serialization;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.Setting.Background;

namespace FenraVel.Models.Setting.Background
{
    /// <summary>
    /// The background of one mode (day or night): its kind, image and theme.
    /// </summary>
    [DataContract(Name = "BackgroundModeSettings", Namespace = "http://FenraVel.example/FenraVel")]
    public class BackgroundModeSettings : CustomModelBase
    {
        /// <summary>
        /// The enum fields, Type and Theme, start at their zero member until they are set.
        /// </summary>
        private BackgroundTypeEnum _type;
        private string _relativeImagePath;
        /// <summary>
        /// Each mode keeps two paths, RelativeImagePath for the chosen image and ActualImagePath
        /// for its copy on the device. This class never derives one from the other, so both must be
        /// assigned.
        /// </summary>
        private string _actualImagePath;
        private BackgroundThemeEnum _theme;

        [DataMember]
        public BackgroundTypeEnum Type
        {
            get { return _type; }
            set
            {
                if (_type == value) return;
                _type = value;
                RaisePropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// The image chosen, as the app names it.
        /// </summary>
        [DataMember]
        public string RelativeImagePath
        {
            get { return _relativeImagePath; }
            set
            {
                // String == compares text, so assigning an equal path held in a different string
                // instance raises no notification.
                if (_relativeImagePath == value) return;
                _relativeImagePath = value;
                RaisePropertyChanged(nameof(RelativeImagePath));
            }
        }

        /// <summary>
        /// Where the chosen image was copied on the device.
        /// </summary>
        [DataMember]
        public string ActualImagePath
        {
            get { return _actualImagePath; }
            set
            {
                if (_actualImagePath == value) return;
                _actualImagePath = value;
                RaisePropertyChanged(nameof(ActualImagePath));
            }
        }

        [DataMember]
        public BackgroundThemeEnum Theme
        {
            get { return _theme; }
            set
            {
                if (_theme == value) return;
                _theme = value;
                RaisePropertyChanged(nameof(Theme));
            }
        }
    }
}
