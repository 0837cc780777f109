/*
 * Describes one part of a marketing message: its content, whether that content is HTML, the button
 * shown with it, the button's optional label and link, and when the button was tapped. Every field
 * is a data member with a guarded setter that calls RaisePropertyChanged only on a real change. No
 * property reads another, so they can be set in any order.
 */
using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.Marketing;

namespace FenraVel.Models.Setting.Marketing
{
    /// <summary>
    /// One numbered part of a marketing message: its text and the button under it.
    /// </summary>
    [DataContract(Name = "MessageSection", Namespace = "http://FenraVel.example/FenraVel")]
    public class MessageSection : CustomModelBase
    {
        private int _sectionNumber;
        private string _content;
        private bool _isContentHtml;
        private ButtonTypeEnum _buttonType;
        private string _customTitle;
        private string _url;
        /// <summary>
        /// Null until a tap is recorded; the nullable type keeps "not tapped" apart from any real
        /// time.
        /// </summary>
        private DateTime? _buttonTappedOn;

        [DataMember]
        public int SectionNumber
        {
            get { return _sectionNumber; }
            set
            {
                // A plain integer with no range check. Zero, negative or duplicate numbers among a
                // message's sections are stored as given.
                if (_sectionNumber == value) return;
                _sectionNumber = value;
                RaisePropertyChanged(nameof(SectionNumber));
            }
        }

        [DataMember]
        public string Content
        {
            get { return _content; }
            set
            {
                // String equality compares text, not reference, so assigning an equal copy of the
                // content raises nothing.
                if (_content == value) return;
                _content = value;
                RaisePropertyChanged(nameof(Content));
            }
        }

        [DataMember]
        public bool IsContentHtml
        {
            get { return _isContentHtml; }
            set
            {
                if (_isContentHtml == value) return;
                _isContentHtml = value;
                RaisePropertyChanged(nameof(IsContentHtml));
            }
        }

        [DataMember]
        public ButtonTypeEnum ButtonType
        {
            get { return _buttonType; }
            set
            {
                if (_buttonType == value) return;
                _buttonType = value;
                RaisePropertyChanged(nameof(ButtonType));
            }
        }

        /// <summary>
        /// The button's label when it is not the one its type gives.
        /// </summary>
        [DataMember]
        public string CustomTitle
        {
            get { return _customTitle; }
            set
            {
                if (_customTitle == value) return;
                _customTitle = value;
                RaisePropertyChanged(nameof(CustomTitle));
            }
        }

        [DataMember]
        public string Url
        {
            get { return _url; }
            set
            {
                if (_url == value) return;
                _url = value;
                RaisePropertyChanged(nameof(Url));
            }
        }

        [DataMember]
        public DateTime? ButtonTappedOn
        {
            get { return _buttonTappedOn; }
            set
            {
                // Lifted comparison: null against null counts as equal, so clearing an already
                // cleared time raises nothing.
                if (_buttonTappedOn == value) return;
                _buttonTappedOn = value;
                RaisePropertyChanged(nameof(ButtonTappedOn));
            }
        }
    }
}
