/*
 * Edits one background mode, day or night, for one child by choosing a bundled image and a
 * background type. PrepData must run before the view is used or saved: it records the child and
 * mode, loads that child's BackgroundSettings, picks the day or night part to edit and maps the
 * stored image back to an index in AvailableImages. SaveSettings writes the chosen image, theme
 * and type into that part, copies the image to a per-child location when the type is CustomImage,
 * saves the child's settings, navigates back, broadcasts a refresh message and logs an analytics
 * event. UpdateBackgroundSettingsForNewChild uses the same copy step to prepare both modes for a
 * new child.
 */
using System;
using GalaSoft.MvvmLight.Command;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Background;
using FenraVel.ViewModels.Base;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Settings.Main.Parts;
using FenraVel.Common.Services;
using FenraVel.Models.Enums.Setting.Background;
using FenraVel.Resx.Settings.Main;
using GalaSoft.MvvmLight.Messaging;

namespace FenraVel.Common.PCL.ViewModels.Settings.Main
{
    public class ConfigureBackgroundSettingsViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// Fixed target file names; combined with BackgroundImagesPath and the child id, each child
        /// has one target path per mode.
        /// </summary>
        private const string BackgroundImageNameDayMode = "DayModeBackground.png";
        private const string BackgroundImageNameNightMode = "NightModeBackground.png";
        public const string BackgroundImagesPath = "BackgroundImages";

        public ConfigureBackgroundSettingsViewModel(INavigationService navigationService, IImageFileStore imageFileStore) : base(navigationService)
        {
            _imageFileStore = imageFileStore;
            _appSettings = GlobalSettings.AppSettings;

            // The order of this list defines what SelectedBackgroundImageIndex refers to, and each
            // entry's theme is what gets saved with that image.
            AvailableImages = new List<ImageModel>
            {
                new ImageModel("bgOriginalBackImage.png", BackgroundThemeEnum.Dark), 
                new ImageModel("bggiraffelight.png", BackgroundThemeEnum.Light ),
                new ImageModel("bgseashellonthesand.png", BackgroundThemeEnum.Light ),
                new ImageModel("bgseabeachabove.png", BackgroundThemeEnum.Light ),
                new ImageModel("bgbeachsplash.png", BackgroundThemeEnum.Light ),
                new ImageModel("bgpalmbeach.png", BackgroundThemeEnum.Light ),
                new ImageModel("bgseawavesunset.png", BackgroundThemeEnum.Light ),
                new ImageModel("bgwhiteclouds.png", BackgroundThemeEnum.Light ),
                new ImageModel("bgpinkclouds.png", BackgroundThemeEnum.Light ),
                new ImageModel("bglavenderfields.png", BackgroundThemeEnum.Dark ),
                new ImageModel("bgdolomites.png", BackgroundThemeEnum.Dark ),
                new ImageModel("bgdesertwave.png", BackgroundThemeEnum.Dark ),
                new ImageModel("bgdesertsunset.png", BackgroundThemeEnum.Dark ),
                new ImageModel("bgbedroomcalm.png", BackgroundThemeEnum.Dark ),
                new ImageModel("bgfishes.png", BackgroundThemeEnum.Dark ),
                new ImageModel("bggiraffedark.png", BackgroundThemeEnum.Dark ),
                new ImageModel("bggalaxystarsnightsky.png", BackgroundThemeEnum.Dark ),
                new ImageModel("bgstarrygalaxy.png", BackgroundThemeEnum.Dark ),
                new ImageModel("bgmoonoverocean.png", BackgroundThemeEnum.Dark)
            };

            // In the design tool, the app's selected child is prepared in day mode so the preview
            // has data.
            if (DesignerProperties.IsInDesignTool)
            {
                Child child = _appSettings.SelectedChild;
                PrepData(child.ChildId, BackgroundModeEnum.Day);
            }
        }


        public string BackgroundModeName
        {
            get { return _backgroundModeName; }
            set
            {
                if (value == _backgroundModeName) return;
                _backgroundModeName = value;
                RaisePropertyChanged();
            }
        }

        public List<BackgroundTypeEnum> AvailableBackgroundTypes
        {
            // Built lazily on first read, with CustomImage listed before DefaultImage.
            get { return _availableBackgroundTypes ?? (_availableBackgroundTypes = new List<BackgroundTypeEnum>() { BackgroundTypeEnum.CustomImage, BackgroundTypeEnum.DefaultImage }); }
            set
            {
                if (Equals(value, _availableBackgroundTypes)) return;
                _availableBackgroundTypes = value;
                RaisePropertyChanged();
            }
        }

        public BackgroundTypeEnum SelectedBackgroundType
        {
            get { return _selectedBackgroundType; }
            set
            {
                if (value == _selectedBackgroundType) return;
                _selectedBackgroundType = value;
                RaisePropertyChanged();
            }
        }


        public List<ImageModel> AvailableImages
        {
            get { return _availableImages; }
            set
            {
                if (Equals(value, _availableImages)) return;
                _availableImages = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Index into AvailableImages; it starts at 0, the first image, until PrepData finds a
        /// match.
        /// </summary>
        public int SelectedBackgroundImageIndex
        {
            get { return _selectedBackgroundImageIndex; }
            set
            {
                if (value == _selectedBackgroundImageIndex) return;
                _selectedBackgroundImageIndex = value;
                RaisePropertyChanged();
            }
        }

        public void PrepData(Guid childId, BackgroundModeEnum mode)
        {
            _childId = childId;
            _backgroundMode = mode;
            _settings = _appSettings.GetBackgroundSettingForChild(childId);

            switch (mode)
            {
                case BackgroundModeEnum.Day:
                    _backgroundModeSettings = _settings.DaySettings;
                    BackgroundModeName = Locale_ConfigureBackground.DayMode_SectionLabel;
                    break;
                case BackgroundModeEnum.Night:
                    _backgroundModeSettings = _settings.NightSettings;
                    BackgroundModeName = Locale_ConfigureBackground.NightMode_SectionLabel;
                    break;
                default:
                    // Only Day and Night are accepted; any other mode throws after _childId,
                    // _backgroundMode and _settings are already set.
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }

            SelectedBackgroundType = _backgroundModeSettings.Type;

            // Matched by exact string equality of the relative path. When the stored path is not
            // in the list, the index keeps whatever value it held before.
            var selectedImage = AvailableImages.FirstOrDefault(i => i.RelativeImagePath == _backgroundModeSettings.RelativeImagePath);
            if (selectedImage != null)
                SelectedBackgroundImageIndex = AvailableImages.IndexOf(selectedImage);
        }

        public RelayCommand SaveSettingsCommand => new RelayCommand(
            async () =>
            {
                await SaveSettings();
            });


        async Task SaveSettings()
        {
            // Indexes the list directly, so SelectedBackgroundImageIndex must be within 0 to
            // Count-1.
            var selectedImage = AvailableImages[SelectedBackgroundImageIndex];
            _backgroundModeSettings.RelativeImagePath = selectedImage.RelativeImagePath;

            // ActualImagePath changes only for CustomImage; with DefaultImage the earlier
            // ActualImagePath is kept.
            if (SelectedBackgroundType == BackgroundTypeEnum.CustomImage)
                _backgroundModeSettings.ActualImagePath = await CopyImage(_imageFileStore, _backgroundMode, _childId, selectedImage.RelativeImagePath);

            _backgroundModeSettings.Theme = selectedImage.Theme;
            _backgroundModeSettings.Type = SelectedBackgroundType;
            // The whole BackgroundSettings for the child is saved, covering both the edited mode
            // and the other one.
            _appSettings.SaveBackgroundSettingsForChild(_settings);

            await _navigationService.GoBack();
            
            // The refresh message and the analytics event are sent only after GoBack completes.
            Messenger.Default.Send(new RefreshBackImageMessage());
            // Path logs ActualImagePath, which for DefaultImage is whatever value was stored
            // before this save.
            TrackAnalytics("Save", new Dictionary<string, string>
            {
                {"Image", selectedImage.RelativeImagePath},
                {"Path", _backgroundModeSettings.ActualImagePath}
            });
        }

        /// <summary>
        /// Ensures settings exist for the new child through the app settings, then copies the day
        /// and night images into that child's folder and saves the returned paths.
        /// </summary>
        public async Task UpdateBackgroundSettingsForNewChild(Guid child)
        {
            _appSettings.UpdateBackgroundSettingsForNewChild(child);
            BackgroundSettings settings = _appSettings.GetBackgroundSettingForChild(child);

            settings.DaySettings.ActualImagePath = await CopyImage(_imageFileStore, BackgroundModeEnum.Day, child, settings.DaySettings.RelativeImagePath);
            settings.NightSettings.ActualImagePath = await CopyImage(_imageFileStore, BackgroundModeEnum.Night, child, settings.NightSettings.RelativeImagePath);
            
            _appSettings.SaveBackgroundSettingsForChild(settings);
        }

        /// <summary>
        /// Maps the mode to its fixed file name and builds the target path. Example: Night for
        /// child id g gives BackgroundImages, g and NightModeBackground.png joined by the platform
        /// separator. The result is the path the file store returns for the copy from the in-app
        /// source.
        /// </summary>
        static async Task<string> CopyImage(IImageFileStore imageFileStore, BackgroundModeEnum backgroundModeEnum, Guid childId, string selectedImagePath)
        {
            string imageName = null;
            switch (backgroundModeEnum)
            {
                case BackgroundModeEnum.Day:
                    imageName = BackgroundImageNameDayMode;
                    break;
                case BackgroundModeEnum.Night:
                    imageName = BackgroundImageNameNightMode;
                    break;
                default:
                    // Only Day and Night have a file name; any other mode throws.
                    throw new ArgumentOutOfRangeException();
            }

            string relativePath = Path.Combine(BackgroundImagesPath, childId.ToString(), imageName);
            return await imageFileStore.CopyImage(ImageLocationEnum.InApp, selectedImagePath, relativePath);
        }

        void TrackAnalytics(string action, Dictionary<string, string> properties = null)
        {
            ApplicationSettings appSettings = GlobalSettings.AppSettings;
            // DaysOfUsage counts whole days since account creation in local time: an account
            // created 3 days and 20 hours ago gives 3. Type reads the stored type, so after
            // SaveSettings it reflects the new choice.
            var eventProperties = new Dictionary<string, string>
                {
                    {"ActivityCount", appSettings.MarketingAnalytics.ActivitiesRecordedCount.ToString()},
                    {"DaysOfUsage", (DateTime.Now - appSettings.UserAccount.CreatedOn).Days.ToString(CultureInfo.InvariantCulture)},

                    {"Mode", _backgroundMode.ToString()},
                    {"Type", _backgroundModeSettings.Type.ToString()},
                };

            // Dictionary.Add throws on a duplicate key, so caller properties must not reuse
            // ActivityCount, DaysOfUsage, Mode or Type.
            if (properties != null)
                foreach (var keyValuePair in properties)
                {
                    eventProperties.Add(keyValuePair.Key, keyValuePair.Value);
                }

            // Every event from this view model is logged under the BackgroundSettings category
            // with the given action name.
            GlobalServices.Analytics.TrackEvent("BackgroundSettings", action, eventProperties);
        }


        readonly ApplicationSettings _appSettings;
        BackgroundSettings _settings;
        readonly IImageFileStore _imageFileStore;
        string _backgroundModeName;
        Guid _childId;
        List<BackgroundTypeEnum> _availableBackgroundTypes;
        BackgroundTypeEnum _selectedBackgroundType;
        List<ImageModel> _availableImages;
        int _selectedBackgroundImageIndex;
        BackgroundModeSettings _backgroundModeSettings;
        BackgroundModeEnum _backgroundMode;
    }
}
