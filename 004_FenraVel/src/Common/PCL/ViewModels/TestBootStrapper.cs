/*
 * Static helpers that put global settings into a known state for automated tests. ConfigureUser
 * sets a test user account and flags, ConfigureFamily attaches one family to that user, and
 * AddChild adds one child to the selected family and sets the favorite menu items. InitSystem
 * marks a test run and broadcasts an init message. The first three must run in that order, since
 * each reads what the one before stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Setting;
using FenraVel.Common.PCL.Models.Enums.Setting;
using FenraVel.Common.PCL.Common.Helpers;

namespace FenraVel.Common.PCL.ViewModels
{
    public static class TestBootStrapper
    {
        /// <summary>
        /// Fixed id used both as the test user's UserId and as the test family's OwnerId.
        /// </summary>
        public static readonly Guid AutomatedTestUserId = new Guid("CAFED2FA-9816-433D-B85E-B0DF93AEE7AC");

        /// <summary>
        /// Set only by InitSystem, and separate from GlobalSettings.IsRunningTest, which
        /// ConfigureUser sets.
        /// </summary>
        public static bool IsRunningTest
        { 
            get;
            private set;
        }  

        /// <summary>
        /// This and the other MethodName constants hold the names of the methods that follow them
        /// as strings, so each must change together with its method on a rename.
        /// </summary>
        public const string ConfigureUserMethodName = "ConfigureUser";

        public static void ConfigureUser(string userName)
        {
            //simulates some of the steps in post page and login page activities.
            GlobalSettings.AppSettings.UserAccount = new User()
            { 
                Name = userName, 
                Email = "no_one@mail.example",
                UserId = AutomatedTestUserId,
            };

            GlobalSettings.AppSettings.DoNotDisplayTipMessages = true;
            GlobalSettings.AppSettings.MainPageTabToNavigateOnAddNewActivity = MainPageTabTypeEnum.Journal;
            // The effective purchase level is ProFamily and IAPPro combined through
            // EnumFlagHelpers.Add.
            GlobalSettings.AddOnFeatures.EffectivePurchaseLevel = EnumFlagHelpers.Add<AppPurchaseLevelEnum>(AppPurchaseLevelEnum.ProFamily,
                                                                  AppPurchaseLevelEnum.IAPPro);

            GlobalSettings.IsRunningTest = true;       
        }

        public const string ConfigureFamilyMethodName = "ConfigureFamily";

        public static void ConfigureFamily(string familyName)
        {
            //simulate post page activities.
            var family = new Family
            {
                Name = familyName,
                FamilyId = new Guid(),
                OwnerId = AutomatedTestUserId
            };
            GlobalSettings.AppSettings.SelectedFamily = family;
            // Replaces the user's families with a one-item collection. It needs a UserAccount, as
            // set by ConfigureUser.
            GlobalSettings.AppSettings.UserAccount.Families = new ObservableCollection<Family>{family};
            GlobalSettings.AppSettings.SaveUserAccount();
        }

        public const string AddChildMethodName = "AddChild";

        public static void AddChild(string childName)
        {
            var settingStore = GlobalSettings.AppSettings;

            var child = new Child()
            {
                Name = childName,
                ChildId = Guid.NewGuid(),
                Color = "#FFE671B8", 
                BirthDate = DateTime.Today,
                FamilyId = settingStore.SelectedFamily.FamilyId
            };
            // Replaces any existing children instead of appending. It needs SelectedFamily, as set
            // by ConfigureFamily.
            settingStore.SelectedFamily.Children = new ObservableCollection<Child> {child};
            
            settingStore.SelectedChild = child;

            settingStore.SaveUserAccount();

            settingStore.FavoriteMenuItemParts = new List<MenuItemPart>
            {
                new MenuItemPart { MenuItemId = ValidMenuItems.Supplement},
                new MenuItemPart { MenuItemId = ValidMenuItems.Diaper},
                new MenuItemPart { MenuItemId = ValidMenuItems.MedicineCabinet},
                new MenuItemPart { MenuItemId = ValidMenuItems.Crying},
                new MenuItemPart { MenuItemId = ValidMenuItems.AllHealth},
                new MenuItemPart { MenuItemId = ValidMenuItems.BreastFeeding}
            };
        }

        public const string InitSystemMethodName = "InitSystem";

        public static void InitSystem()
        {
            // Set before sending, so recipients already see the flag when MVVM Light's default
            // messenger calls them synchronously.
            IsRunningTest = true;
            Messenger.Default.Send(new InitSystemMessage(true));
        }
    }
}
