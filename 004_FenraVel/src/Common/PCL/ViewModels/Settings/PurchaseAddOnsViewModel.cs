/*
 * Backs an add-on purchase screen. RefreshAddOns fetches the store's add-ons on a background task,
 * prices them, wraps them as display items sorted by Order, adds a Pro trial banner when the user
 * has had no Pro trial, drops single add-ons the user already owns, and then replaces
 * AddOnProducts. SelectedAddOnProduct and SelectedProductIndex mirror each other, and
 * DefaultSelectedItem picks a starting selection from the launch flags.
 * PurchaseOrUpsellOrStartTrialForSelectedProduct routes a tap to a pending-transaction notice, a
 * Pro trial, an upsell offer sent through the MVVM Light messenger, or PurchaseAddOn. IsBusy,
 * IsBusyMessage and IsBusyRefreshingAddOns are set around each store call, and
 * IsBusyDisplayingOffer gates offer messages. RefreshAddOns must have filled AddOnProducts before
 * DefaultSelectedItem or StartProTrial can find anything.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Helpers;
using FenraVel.Common.PCL.Common.Services;
using FenraVel.Common.PCL.Common.Services.Marketplace;
using FenraVel.Common.PCL.Contracts.Services;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.Common.PCL.Models.Setting;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Settings;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Marketplace;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Resx.Settings;
using FenraVel.Resx.Settings.AppStore;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;
using Locale_Main = FenraVel.Resx.Locale_Main;

#endregion

namespace FenraVel.Common.PCL.ViewModels.Settings
{
	/// <summary>
	/// Keeps AddOnProducts and AddOnProductsIncludedInPro as long-lived collections whose contents
	/// are replaced through ClearWithAddRange on each refresh rather than by assigning new
	/// collections; their getters create them lazily, so neither getter ever returns null.
	/// </summary>
	public class PurchaseAddOnsViewModel : BrimebexViewModelBase
	{
		#region Fields

		/// <summary>
		/// Scale factor for CalculateValueFromPrice: multiplying by it moves the cents into
		/// whole-number digits so they can be edited as characters, and dividing by it afterwards
		/// restores the original scale.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate")]
		private static readonly decimal OneMillion = 1000000M;

		/// <summary>
		/// Source of the add-on list, purchases and localized price strings, and of restore support
		/// when it also implements IRestorePreviousPurchases.
		/// </summary>
		private readonly IMarketplaceService _marketplaceService;
		/// <summary>
		/// Asked during a refresh which add-ons the user already owns, so those can be removed from
		/// the display list.
		/// </summary>
		private readonly IPurchaseLevelManager _purchaseLevelManager;
		/// <summary>
		/// Fills trial fields on each fetched product and starts trials.
		/// </summary>
		private readonly ITrialService _trialService;
		/// <summary>
		/// Text shown with the busy indicator; each operation sets it before IsBusy and clears it
		/// to empty afterwards.
		/// </summary>
		private string _isBusyMessage;

		/// <summary>
		/// Holds backing value for IsBusyRefreshingAddOns property.
		/// </summary>
		private bool _isBusyRefreshingAddOns;

		/// <summary>
		/// Holds backing value for AddOnProducts property.
		/// </summary>
		private RangeObservableCollection<ViewableAddOnProduct> _addOnProducts;

		/// <summary>
		/// Holds backing value for AddOnProductsIncludedInPro property.
		/// </summary>
		private RangeObservableCollection<ViewableAddOnProduct> _addOnProductsIncludedInPro;

		/// <summary>
		/// Holds backing value for SelectedAddOnProduct property.
		/// </summary>
		private ViewableAddOnProduct _selectedAddOnProduct;

		/// <summary>
		/// Holds backing value for SelectedProductIndex property.
		/// </summary>
		private int _selectedProductIndex;

		/// <summary>
		/// Holds backing value for RestorePreviousPurchasesCommand property.
		/// </summary>
		private RelayCommand _restorePreviousPurchasesCommand;

		/// <summary>
		/// Holds backing value for AddOnProductPro property.
		/// </summary>
		private AddOnProduct _addOnProductPro;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the PurchaseAddOnsViewModel class.
		/// </summary>
		/// <param name="navigationService">Navigation service.</param>
		public PurchaseAddOnsViewModel (INavigationService navigationService, IMarketplaceService marketplaceService, IPurchaseLevelManager purchaseLevelManager, ITrialService trialService)
			: base (navigationService)
		{
			_marketplaceService = marketplaceService;
			_purchaseLevelManager = purchaseLevelManager;
			_trialService = trialService;

			// In a design tool, sample products fill both lists so the view has data to render
			// without a store query.
			if (DesignerProperties.IsInDesignTool)
			{
				SetupDesignTimeData ();
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Builds the same display items a refresh would, but from fixed sample products and
		/// without the pricing, trial-update and ownership steps; the Pro sample carries its
		/// CalculatedValue directly because UpdateValueAndCalculatedPriceForAddOnProducts is not
		/// run here.
		/// </summary>
		private void SetupDesignTimeData ()
		{
			var addOnProducts = CreateViewableAddOnProducts (new List<AddOnProduct>
			                                                 {
			                                                 	new AddOnProduct {AppPurchaseLevelEnum = AppPurchaseLevelEnum.Export, Price = "$3.99"},
			                                                 	new AddOnProduct {AppPurchaseLevelEnum = AppPurchaseLevelEnum.IAPPro, Price = "$7.99", CalculatedValue = "$17.95"},
			                                                 	new AddOnProduct {AppPurchaseLevelEnum = AppPurchaseLevelEnum.BabyCare, Price = "$1.99"},
			                                                 	new AddOnProduct {AppPurchaseLevelEnum = AppPurchaseLevelEnum.MilkBank, Price = "$3.99"},
			                                                 	new AddOnProduct {AppPurchaseLevelEnum = AppPurchaseLevelEnum.AllStats, Price = "$3.99"},
			                                                 	new AddOnProduct {AppPurchaseLevelEnum = AppPurchaseLevelEnum.Health, Price = "$3.99"},
			                                                 	new AddOnProduct {AppPurchaseLevelEnum = AppPurchaseLevelEnum.AdFree, Price = "$3.99"},
			                                                 });

			AddOnProducts.ClearWithAddRange (addOnProducts);

			RefreshAddOnProductsIncludedInPro (AddOnProducts);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Bound text for the busy overlay; the equality check skips redundant change
		/// notifications.
		/// </summary>
		public string IsBusyMessage
		{
			get { return _isBusyMessage; }
			set
			{
				if (_isBusyMessage == value)
					return;

				_isBusyMessage = value;
				RaisePropertyChanged ("IsBusyMessage");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether busy display is locked.
		/// </summary>
		public bool IsBusyDisplayingOffer { get; set; }

		/// <summary>
		/// Launch-origin flags set by whoever opens the screen. DefaultSelectedItem reads the
		/// Export, StatsAndTrends, BabyCare, Health, PediatricianReport and MilkBank flags in that
		/// priority; the Tile and MarketingMessage flags are not read in this file.
		/// </summary>
		public bool IsLaunchedFromTile { get; set; }

		public bool IsLaunchedFromHealth { get; set; }

		public bool IsLaunchedFromPediatricianReport { get; set; }

		public bool IsLaunchedFromExport { get; set; }

		public bool IsLaunchedFromStatsAndTrends { get; set; }

		public bool IsLaunchedFromBabyCare { get; set; }

		public bool IsLaunchedFromMilkBank { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the view was launched from a marketing message.
		/// </summary>
		/// <value><c>true</c> if launched from a marketing message; otherwise, <c>false</c>.</value>
		public bool IsLaunchedFromMarketingMessage { get; set; }

		/// <summary>
		/// Gets or sets the last successful refresh time that the products were loaded from MKT.
		/// </summary>
		private DateTime _lastSuccessfulRefreshAt = DateTime.MinValue;

		/// <summary>
		/// Gets or sets AddOnProducts.
		/// </summary>
		public RangeObservableCollection<ViewableAddOnProduct> AddOnProducts
		{
			// Created on first read, so bindings and ClearWithAddRange calls never see null.
			get { return _addOnProducts ?? (_addOnProducts = new RangeObservableCollection<ViewableAddOnProduct>()); }
			set
			{
				if (_addOnProducts == value)
					return;

				_addOnProducts = value;
				RaisePropertyChanged ("AddOnProducts");
			}
		}

		/// <summary>
		/// Gets or sets AddOnProductsIncludedInProList property.
		/// </summary>
		public RangeObservableCollection<ViewableAddOnProduct> AddOnProductsIncludedInPro
		{
			get { return _addOnProductsIncludedInPro ?? (_addOnProductsIncludedInPro = new RangeObservableCollection<ViewableAddOnProduct>()); }
			set
			{
				if (value == _addOnProductsIncludedInPro)
					return;

				_addOnProductsIncludedInPro = value;
				RaisePropertyChanged ("AddOnProductsIncludedInPro");
			}
		}

		/// <summary>
		/// Gets or sets SelectedAddOnProduct property.
		/// </summary>
		public ViewableAddOnProduct SelectedAddOnProduct
		{
			get { return _selectedAddOnProduct; }
			set
			{
				if (_selectedAddOnProduct == value)
					return;

				_selectedAddOnProduct = value;
				RaisePropertyChanged ("SelectedAddOnProduct");
				// IsSelectedProductInPendingState is computed from the selection, so it has to be
				// announced whenever the selection changes.
				RaisePropertyChanged ("IsSelectedProductInPendingState");

				// Keeps SelectedProductIndex in step, and a null selection leaves the index as it
				// was. The two setters call each other, and their equality checks end the loop:
				// setting the index to 2 selects AddOnProducts[2], whose IndexOf is 2, so the
				// index setter returns at once.
				if (value != null)
				{
					SelectedProductIndex = AddOnProducts.IndexOf (value);
				}
			}
		}

		public int SelectedProductIndex
		{
			get { return _selectedProductIndex; }
			set
			{
				if (value == _selectedProductIndex)
					return;

				_selectedProductIndex = value;
				RaisePropertyChanged ("SelectedProductIndex");

				// Out-of-range values, including negatives, are stored and announced but leave
				// SelectedAddOnProduct unchanged.
				if (AddOnProducts.Count > value && value >= 0)
				{
					SelectedAddOnProduct = AddOnProducts[value];
				}
			}
		}

		public bool IsSelectedProductInPendingState
		{
			// False when nothing is selected or the selected item has no AddOnProduct; otherwise
			// it mirrors the product's IsTransactionPending.
			get { return _selectedAddOnProduct != null && _selectedAddOnProduct.AddOnProduct != null && _selectedAddOnProduct.AddOnProduct.IsTransactionPending; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether AddOnProducts are being refreshed.
		/// </summary>
		public bool IsBusyRefreshingAddOns
		{
			get { return _isBusyRefreshingAddOns; }
			set
			{
				if (value == _isBusyRefreshingAddOns)
					return;

				_isBusyRefreshingAddOns = value;
				RaisePropertyChanged ("IsBusyRefreshingAddOns");
				// ProPrice returns empty while a refresh runs, so it must be re-read whenever this
				// flag flips.
				RaisePropertyChanged ("ProPrice");
			}
		}

		/// <summary>
		/// Checks if AddOnProducts need to be refreshed.
		/// </summary>
		/// <returns>Boolean indicating if the products need to be refreshed.</returns>
		public bool AreAddOnProductsLoadedAndReadyForUse ()
		{
			// Ready means a non-empty list loaded less than 60 minutes ago. Before any successful
			// refresh the timestamp is DateTime.MinValue, so the span is huge and the answer is
			// false. A list loaded 45 minutes ago gives true; one loaded 60 or more minutes ago
			// gives false.
			if (AddOnProducts.Count > 0)
			{
				var timeSinceRefresh = DateTime.UtcNow - _lastSuccessfulRefreshAt;
				if (timeSinceRefresh.TotalMinutes < 60)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Refreshes the add-ons.
		/// </summary>
		/// <returns>The add ons.</returns>
		public async Task<RefreshAddOnsResult> RefreshAddOns (bool displayErrorMessage, [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNum = 0)
		{
			List<ViewableAddOnProduct> viewableProducts;

			// Busy state is set before any await, so the loading indicator covers the whole query.
			// All three values are reset after the try/catch, on success and on handled failure
			// alike.
			IsBusyMessage = FenraVel.Resx.Settings.Locale_PurchaseAddOns.BusyMessage_Loading;
			IsBusy = true;
			IsBusyRefreshingAddOns = true;

			// Network state is sampled once, up front. It is only reported and used to pick the
			// error text; it never causes the query to be skipped.
			var isNetworkAvailable = GlobalServices.DeviceInfoService.IsNetworkAvailable;
			var result = new RefreshAddOnsResult {IsNetworkAvailable = isNetworkAvailable};

			string refreshAttemptId = null;

			// The start and completion analytics events, linked by a shared attempt id, are sent
			// only for calls that will show errors; otherwise refreshAttemptId stays null.
			if (displayErrorMessage)
			{
				refreshAttemptId = Guid.NewGuid().ToString ("D");
				GlobalServices.Analytics.TrackEvent ("Temp10", "RefreshAddOnsStarted", new Dictionary<string, string>
				                                                                       {
				                                                                       	{"AttemptId", refreshAttemptId},
				                                                                       	{"IsNetworkAvailable", isNetworkAvailable.ToString ()},
				                                                                       	{"Caller", callerMemberName},
				                                                                       	{"CallerLineNum", callerLineNum.ToString ()},
				                                                                       });
			}

			var attemptedSecondCallToGetAvailableAddOns = false;
			try
			{
				// Assigned inside the background lambda and read after it completes. The line that
				// reads it runs only when the awaited task finished without throwing.
				viewableProducts = null;

				// run query on background thread
				await Task.Run (async () =>
				                {
				                	IList <AddOnProduct> addOnProducts;
				                	try
				                	{
				                		// A first failure of the store query triggers exactly one
				                		// retry, and a failing retry leaves the lambda for the
				                		// outer catches. The flag records only that the retry was
				                		// made, so it stays true even when a later step in the
				                		// lambda is what fails.
				                		addOnProducts = await _marketplaceService.GetAvailableAddOns ().ConfigureAwait (false);
				                	}
				                	catch (Exception)
				                	{
				                		attemptedSecondCallToGetAvailableAddOns = true;

				                		addOnProducts = await _marketplaceService.GetAvailableAddOns ();

				                		// Logged only after the retry returns without throwing.
				                		GlobalServices.Analytics.TrackEvent ("Temp4", "SecondAttemptSuccessful", new Dictionary<string, string> {{"displayErrorMessage", displayErrorMessage.ToString ()}});
				                	}

				                	foreach (var product in addOnProducts)
				                	{
				                		// Trial properties are updated one product at a time, in
				                		// order, before any pricing or wrapping, so the display
				                		// items are built from the updated products.
				                		await _trialService.UpdateTrialProperties (product).ConfigureAwait (false);
				                	}

				                	// Order matters here. Prices and AddOnProductPro are set on
				                	// the raw products first, then the display items are built,
				                	// and the Pro-included list is filled from those items. Only
				                	// then are owned add-ons removed from the display items.
				                	RefreshAddOnProductProperties (addOnProducts);

				                	viewableProducts = CreateViewableAddOnProducts (addOnProducts);

				                	RefreshAddOnProductsIncludedInPro (viewableProducts);

				                	await RemoveExistingPurchasesFromAvailableProductList (viewableProducts).ConfigureAwait (false);
				                });

				// On the awaiting context, the visible list is replaced in one call. On failure
				// this line is skipped, so the previous list and refresh time stay as they were.
				AddOnProducts.ClearWithAddRange (viewableProducts);

				result.WasSuccessful = true;
				_lastSuccessfulRefreshAt = DateTime.UtcNow;
			}
			catch (MarketplaceServiceException exception)
			{
				// Store failures are always logged here; the error report and the user prompt
				// follow only when displayErrorMessage is set.
				GlobalServices.Analytics.TrackEvent ("ErrorPurchaseAddOnsVM", "RefreshAddOns|1", new Dictionary<string, string>
				                                                                                 {
				                                                                                 	{"SecondAttemptFailed", attemptedSecondCallToGetAvailableAddOns.ToString ()},
				                                                                                 	{"HasInternet", isNetworkAvailable.ToString ()},
				                                                                                 	{"displayErrorMessage", displayErrorMessage.ToString ()},
				                                                                                 	{"ExceptionMessage", exception.Message},
				                                                                                 	{"ExceptionType", exception.GetType ().Name},
				                                                                                 	{"Caller", callerMemberName},
				                                                                                 	{"CallerLineNum", callerLineNum.ToString ()},
				                                                                                 });

				if (displayErrorMessage)
				{
					GlobalServices.Analytics.TrackError (exception, new Dictionary<string, string> {{"method", "RefreshAddOns"}, {"Location", "1"}, {"HasInternet", isNetworkAvailable.ToString ()}, {"Caller", callerMemberName}, {"CallerLineNum", callerLineNum.ToString ()}}, true);

					// The no-internet variant is chosen from the network state sampled at the
					// start, and both variants embed the exception's UserFriendlyDetails. The
					// prompt is not awaited, so the method carries on and returns while the prompt
					// is still showing.
					var message = (isNetworkAvailable
						? string.Format (FenraVel.Resx.Settings.Locale_PurchaseAddOns.QueryInventoryFailed_Message, exception.UserFriendlyDetails)
						: string.Format (FenraVel.Resx.Settings.Locale_PurchaseAddOns.QueryInventoryFailed_NoInternet_Message, exception.UserFriendlyDetails));

					ErrorNotificationService.DisplayErrorMessageWithPromptAsync (FenraVel.Resx.Locale_Main.GenericErrorOccurred_NotificationCaption, message, exception.UserFriendlyDetails);
				}

				// Callers get the exception back even when no message was shown.
				result.Exception = exception;
			}
			catch (Exception exception)
			{
				// Any other exception type is logged the same way but labelled RefreshAddOns|2,
				// and its raw Message is shown instead of UserFriendlyDetails.
				GlobalServices.Analytics.TrackEvent ("ErrorPurchaseAddOnsVM", "RefreshAddOns|2", new Dictionary<string, string>
				                                                                                 {
				                                                                                 	{"SecondAttemptFailed", attemptedSecondCallToGetAvailableAddOns.ToString ()},
				                                                                                 	{"HasInternet", isNetworkAvailable.ToString ()},
				                                                                                 	{"displayErrorMessage", displayErrorMessage.ToString ()},
				                                                                                 	{"ExceptionMessage", exception.Message},
				                                                                                 	{"ExceptionType", exception.GetType ().Name},
				                                                                                 	{"Caller", callerMemberName},
				                                                                                 	{"CallerLineNum", callerLineNum.ToString ()},
				                                                                                 });

				if (displayErrorMessage)
				{
					GlobalServices.Analytics.TrackError (exception, new Dictionary<string, string> {{"method", "RefreshAddOns"}, {"Location", "2"}, {"HasInternet", isNetworkAvailable.ToString ()}, {"Caller", callerMemberName}, {"CallerLineNum", callerLineNum.ToString ()}}, true);

					ErrorNotificationService.DisplayErrorMessageWithPromptAsync (Locale_Main.GenericErrorOccurred_NotificationCaption, string.Format (FenraVel.Resx.Settings.Locale_PurchaseAddOns.QueryInventoryFailed_Message, exception.Message), exception.Message);
				}

				result.Exception = exception;
			}

			IsBusy = false;
			IsBusyMessage = string.Empty;
			IsBusyRefreshingAddOns = false;

			if (displayErrorMessage)
			{
				// ProductCount is read after the attempt, so a failed refresh reports the count
				// left over from the previous load.
				GlobalServices.Analytics.TrackEvent ("Temp10", "RefreshAddOnsCompleted", new Dictionary<string, string>
				                                                                         {
				                                                                         	{"AttemptId", refreshAttemptId},
				                                                                         	{"IsNetworkAvailable", isNetworkAvailable.ToString ()},
				                                                                         	{"Caller", callerMemberName},
				                                                                         	{"CallerLineNum", callerLineNum.ToString ()},
				                                                                         	{"ProductCount", AddOnProducts.Count.ToString ()}
				                                                                         });
			}

			return result;
		}

		/// <summary>
		/// AddOnProductPro becomes null when the store returned no Pro product, and ProPrice then
		/// falls back to the paid label.
		/// </summary>
		private void RefreshAddOnProductProperties (IList<AddOnProduct> availableProducts)
		{
			UpdateValueAndCalculatedPriceForAddOnProducts (availableProducts);

			AddOnProductPro = availableProducts.FirstOrDefault (p => p.AppPurchaseLevelEnum == AppPurchaseLevelEnum.IAPPro);
		}

		private void RefreshAddOnProductsIncludedInPro (IList<ViewableAddOnProduct> addOnProducts)
		{
			// Keeps every single add-on and drops the Pro, Family and trial-banner items. The rest
			// are ordered by OrderForProductsIncludedInProList: Health 1, BabyCare 2, AllStats 4,
			// Export 5, AdFree 6, MilkBank 7.
			var list = addOnProducts.Where (p => !p.IsPro && !p.IsTrial).OrderBy (p => p.OrderForProductsIncludedInProList);

			AddOnProductsIncludedInPro.ClearWithAddRange (list);
		}

		/// <summary>
		/// Gives each single add-on a CalculatedValue of four times its price with the cents forced
		/// to 99, and gives Pro and Family fixed before-discount prices and values. The display
		/// strings come from the marketplace service's LocalizePrice applied to the decimals.
		/// </summary>
		private void UpdateValueAndCalculatedPriceForAddOnProducts (IList<AddOnProduct> addOnProducts)
		{
			decimal sumOfSimulatedPricesInUsd;
			sumOfSimulatedPricesInUsd = 0.00M;

			decimal sumOfSimulatedPricesInUsdWhenUsedInPro;
			sumOfSimulatedPricesInUsdWhenUsedInPro = 0.00M;

			// Update value for the add-on products
			foreach (var product in addOnProducts.ToList ().Where (p => p.AppPurchaseLevelEnum != AppPurchaseLevelEnum.IAPPro && p.AppPurchaseLevelEnum != AppPurchaseLevelEnum.ProFamily))
			{
				product.CalculatedValueAsDecimal = CalculateValueFromPrice (product.PriceAsDecimal, 4);
				product.CalculatedValue = _marketplaceService.LocalizePrice (product.CalculatedValueAsDecimal);

				sumOfSimulatedPricesInUsd += product.PriceAsDecimal;
				sumOfSimulatedPricesInUsdWhenUsedInPro += product.CalculatedValueAsDecimal;
			}

			// Set values for Pro
			var proAddOn = addOnProducts.FirstOrDefault (p => p.AppPurchaseLevelEnum == AppPurchaseLevelEnum.IAPPro);
			if (proAddOn != null)
			{
				sumOfSimulatedPricesInUsd = 24.99M; // Asking price for Pro
				sumOfSimulatedPricesInUsdWhenUsedInPro = 24.99M;

				proAddOn.CalculatedPriceBeforeDiscountAsDecimal = sumOfSimulatedPricesInUsd;
				proAddOn.CalculatedPriceBeforeDiscount = _marketplaceService.LocalizePrice (sumOfSimulatedPricesInUsd);

				// We need to simulate the price that would be shown for each product if they had to be purchased separately.
				proAddOn.CalculatedValueAsDecimal = CalculateValueFromPrice (sumOfSimulatedPricesInUsdWhenUsedInPro, 1);
				proAddOn.CalculatedValue = _marketplaceService.LocalizePrice (proAddOn.CalculatedValueAsDecimal);
			}

			// Set values for Family
			var familyAddOn = addOnProducts.FirstOrDefault (p => p.AppPurchaseLevelEnum == AppPurchaseLevelEnum.ProFamily);
			if (familyAddOn != null)
			{
				// Family uses a fixed 39.99 for both its before-discount price and its value; as
				// with Pro, a multiplier of 1 returns it unchanged.
				const decimal priceOfPro = 39.99M;
				familyAddOn.CalculatedPriceBeforeDiscountAsDecimal = priceOfPro;
				familyAddOn.CalculatedPriceBeforeDiscount = _marketplaceService.LocalizePrice (priceOfPro);

				familyAddOn.CalculatedValueAsDecimal = CalculateValueFromPrice (39.99M, 1);
				familyAddOn.CalculatedValue = _marketplaceService.LocalizePrice (familyAddOn.CalculatedValueAsDecimal);
			}
		}

		/// <summary>
		/// Removes, in place, each single add-on that the user's purchase level already covers.
		/// Pro, Family and the trial banner are never removed here, whatever the level.
		/// </summary>
		private async Task RemoveExistingPurchasesFromAvailableProductList (List<ViewableAddOnProduct> addOnProducts)
		{
			var appSettings = GlobalSettings.AppSettings;

			var user = appSettings.UserAccount;

			// True only when more than one family has at least one active child; a family whose
			// Children is null counts as having none. Two families with one active child each give
			// true, while one family with three active children gives false.
			var userHasMultipleChildren = user.Families.Count (f => f.Children != null && f.Children.Any (c => !c.IsInactive)) > 1;

			var familyId = appSettings.SelectedFamily.FamilyId;
			var instanceId = appSettings.DeviceInfo.InstanceId;
			var appPurchaseLevel = await _purchaseLevelManager.GetAppPurchaseLevel (user.UserId, userHasMultipleChildren, familyId, instanceId);

			// Check if add-ons have been purchased or are actively on trial
			//remove existing purchases from the product list
			var excludeZombies = addOnProducts.Where (p => p.AddOnProduct.AppPurchaseLevelEnum != AppPurchaseLevelEnum.IAPPro && p.AddOnProduct.AppPurchaseLevelEnum != AppPurchaseLevelEnum.ProFamily && !p.IsTrial);

			// ToList takes a snapshot of the lazy query, because removing from addOnProducts while
			// enumerating a Where over that list would throw.
			foreach (var item in excludeZombies.ToList())
			{
				if (appPurchaseLevel.Has (item.AddOnProduct.AppPurchaseLevelEnum))
				{
					addOnProducts.Remove (item);
				}
			}
		}

		/// <summary>
		/// Returns price × multiplier with its cents replaced by 99, by editing the digits as text.
		/// The product is scaled by a million and formatted with G29, which drops trailing zeros;
		/// for two-place prices this gives a digit string with no decimal point. Character
		/// positions 1–2 are set to 9 when the product is under 10, or positions 2–3 when it is 10
		/// or more, then the string is parsed and scaled back. Examples: 7.96 gives "7960000" →
		/// "7990000" → 7.99, and 15.96 gives "15960000" → "15990000" → 15.99.
		/// </summary>
		private decimal CalculateValueFromPrice (decimal price, int multiplier)
		{
			var regularDecimal = price * multiplier;
			var elevatedPowerDecimal = price * multiplier * OneMillion;
			var elevatedPowerString = elevatedPowerDecimal.ToString ("G29").ToCharArray ();

			var alterStartingIndex = regularDecimal < 10 ? 0 : 1; // if less than 10, start altering after decimal
			var alterEndingIndex = regularDecimal < 10 ? 3 : 4; // if less than 10, stop altering at 3/4 spot after decimal

			for (var i = 0; i < elevatedPowerString.Length; i++)
			{
				// The strict inequalities exclude both bounds: with start 0 and end 3, only
				// indices 1 and 2 change.
				if (i > alterStartingIndex && i < alterEndingIndex)
				{
					elevatedPowerString[i] = '9';
				}
			}

			// Parsed with the current culture, the same culture that ToString used above.
			var adjustedDecimal = decimal.Parse (new string (elevatedPowerString), NumberStyles.AllowDecimalPoint | NumberStyles.Number);

			var result = adjustedDecimal / OneMillion;

			return result;
		}

		/// <summary>
		/// Decides what a tap on a product does, checking in this order: no product, pending
		/// transaction, trial banner, upsell offer, and finally an actual purchase. A purchase is
		/// reached only for the Family product, or when currentOfferType is ProductDetailsPro,
		/// UpsellFromNonProProduct or UpsellFromPro. With the default Unknown, every other product
		/// gets an upsell message instead.
		/// </summary>
		public async Task<PurchaseOrStartTrialResult> PurchaseOrUpsellOrStartTrialForSelectedProduct (ViewableAddOnProduct product = null, UpgradeOfferTypeEnum currentOfferType = UpgradeOfferTypeEnum.Unknown, [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNum = 0)
		{
			var result = new PurchaseOrStartTrialResult();

			// Get the view model for the selected product
			if (product == null)
			{
				// Falls back to the current selection when no product is passed.
				product = SelectedAddOnProduct;
			}

			// Still null means nothing is selected: the error is logged and shown, and the prompt
			// is awaited before Error is returned.
			if(product == null)
			{
				GlobalServices.Analytics.TrackError(new NullReferenceException("product is null."), "method", "PurchaseOrUpsellOrStartTrialForSelectedProduct", true);
				GlobalServices.Analytics.TrackEvent ("ErrorUpgrading", "PurchaseOrUpsellOrStartTrialForSelectedProduct", new Dictionary<string, string> {{"ExceptionMessage", "product is null"}, {"Caller", callerMemberName}, {"CallerLineNum", callerLineNum.ToString ()}});
				await ErrorNotificationService.DisplayErrorMessageWithPromptAsync (FenraVel.Resx.Settings.Locale_PurchaseOptions.PurchaseOrStartTrial_NoProductSelected_Caption, FenraVel.Resx.Settings.Locale_PurchaseOptions.PurchaseOrStartTrial_NoProductSelected_Message, "Selected Product Not Found.").ConfigureAwait(false);
				result.Result = PurchaseOrStartTrialResultEnum.Error;
				return result;
			}

			// Check if the transaction is pending
			if (product.AddOnProduct.IsTransactionPending)
			{
				await GlobalServices.NotificationService.DisplayMessageWithPromptAsync (FenraVel.Resx.Settings.Locale_PurchaseAddOns.TransactionPending_Caption, FenraVel.Resx.Settings.Locale_PurchaseAddOns.TransactionPending_Message, new[] {FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel});
				result.Result = PurchaseOrStartTrialResultEnum.TransactionIsPending;
				return result;
			}

			// Start Trial (if trial)
			if (product.IsTrial)
			{
				// The trial banner starts a Pro trial rather than buying anything, and the result
				// only tells started apart from not started.
				if (await StartProTrial ())
				{
					result.Result = PurchaseOrStartTrialResultEnum.TrialStarted;
				}
				else
				{
					result.Result = PurchaseOrStartTrialResultEnum.TrialNotStarted;
				}

				return result;
			}

			// Handle the actions that result from tapping on the product.
			if (product.AddOnProduct.AppPurchaseLevelEnum != AppPurchaseLevelEnum.ProFamily
				&& currentOfferType != UpgradeOfferTypeEnum.ProductDetailsPro
				&& currentOfferType != UpgradeOfferTypeEnum.UpsellFromNonProProduct
				&& currentOfferType != UpgradeOfferTypeEnum.UpsellFromPro)
			{
				// Present Pro upsell offer if we are coming from a non-Pro product
				if (IsBusyDisplayingOffer)
				{
					return result;
				}

				IsBusyDisplayingOffer = true;

				// Make IsBusyDisplayingOffer true to prevent services from running again
				var upsellType = UpgradeOfferTypeEnum.UpsellFromNonProProduct;
				// Tapping Pro itself asks for the Pro upsell; any single add-on asks for the
				// non-Pro upsell.
				if (product.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.IAPPro)
				{
					upsellType = UpgradeOfferTypeEnum.UpsellFromPro;
				}

				Messenger.Default.Send (new DisplayUpgradeOrUpsellOfferMessage (this, upsellType));

				result.Result = PurchaseOrStartTrialResultEnum.PresentUpsellOffer;
				return result;
			}

			// Purchase the product (includes upsell to pro offering)
			var purchaseAttemptId = Guid.NewGuid().ToString ("D");
			GlobalServices.Analytics.TrackEvent ("Temp10", "PurchaseAttemptStarted", new Dictionary<string, string>
			                                                                         {
			                                                                         	{"AttemptId", purchaseAttemptId},
			                                                                         	{"Caller", callerMemberName},
			                                                                         	{"CallerLineNum", callerLineNum.ToString ()},
			                                                                         });

			// PurchaseAddOn shows its own failure and pending prompts, so only the outcome is
			// mapped here: null becomes PurchaseFailed, and anything else becomes
			// PurchaseSuccessful.
			var purchaseResult = await PurchaseAddOn (product.AddOnProduct, "PurchaseOrUpsellOrStartTrialForSelectedProduct",1023);

			GlobalServices.Analytics.TrackEvent ("Temp10", "PurchaseAttemptCompleted", new Dictionary<string, string>
			                                                                           {
			                                                                           	{"AttemptId", purchaseAttemptId},
			                                                                           	{"Caller", callerMemberName},
			                                                                           	{"CallerLineNum", callerLineNum.ToString ()},
			                                                                           	{"IsPurchaseResultNull", (purchaseResult == null).ToString ()},
			                                                                           });

			if (purchaseResult != null)
			{
				result.Result = PurchaseOrStartTrialResultEnum.PurchaseSuccessful;
				result.PurchaseResult = purchaseResult;

				// Sent in addition to the PurchaseCompleteMessage that PurchaseAddOn has already
				// sent, and carries the level that was bought. It is sent even when the store
				// reported the transaction as pending.
				Messenger.Default.Send (new DisplayPurchaseCompleteMessage (product.AddOnProduct.AppPurchaseLevelEnum));
			}
			else
			{
				result.Result = PurchaseOrStartTrialResultEnum.PurchaseFailed;
			}

			return result;
		}

		/// <summary>
		/// Purchases the given add-on product from the marketplace.
		/// </summary>
		/// <returns>The purchase result, or null when the purchase did not complete.</returns>
		public async Task<PurchaseResult> PurchaseAddOn (AddOnProduct addOnProduct, [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNum = 0)
		{
			// A product that is already pending is not sent to the store again, and the caller
			// gets null.
			if (addOnProduct.IsTransactionPending)
			{
				await GlobalServices.NotificationService.DisplayMessageWithPromptAsync (FenraVel.Resx.Settings.Locale_PurchaseAddOns.TransactionPending_Caption, FenraVel.Resx.Settings.Locale_PurchaseAddOns.TransactionPending_Message, new[] {FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel}).ConfigureAwait (false);
				return null;
			}

			IsBusyMessage = FenraVel.Resx.Settings.Locale_PurchaseAddOns.BusyMessage_WaitingForStore;
			IsBusy = true;

			PurchaseResult result = null;
			// displayErrorMessage starts true and is cleared by the marketplace and cancellation
			// handlers. After a null result, the generic failure prompt therefore appears only for
			// other exceptions or when the store itself returned null, and in that last case
			// errorMessage stays empty.
			var displayErrorMessage = true;
			var errorMessage = string.Empty;
			var productLevel = addOnProduct.AppPurchaseLevelEnum.ToString ();
			var isNetworkAvailable = GlobalServices.DeviceInfoService.IsNetworkAvailable;

			try
			{
				GlobalServices.Analytics.TrackEvent ("InAppPurchase", "PurchaseAttempted", new Dictionary<string, string> {{"Product", productLevel}});

				result = await _marketplaceService.PurchaseAddOn (addOnProduct);
			}
			catch (MarketplaceServiceException exception)
			{
				GlobalServices.Analytics.TrackError (exception, new Dictionary<string, string> {{"method", "PurchaseAddOn"}, {"Product", productLevel}, {"Caller", callerMemberName}, {"CallerLineNum", callerLineNum.ToString ()}}, true);
				GlobalServices.Analytics.TrackEvent ("ErrorUpgrading", "PurchaseAddOn", new Dictionary<string, string>
				                                                                        {
				                                                                        	{"Location", "1"},
				                                                                        	{"IsNetworkAvailable", isNetworkAvailable.ToString ()},
				                                                                        	{"Product", productLevel},
				                                                                        	{"ExceptionMessage", exception.Message},
				                                                                        	{"ExceptionType", exception.GetType ().Name},
				                                                                        	{"Caller", callerMemberName},
				                                                                        	{"CallerLineNum", callerLineNum.ToString ()},
				                                                                        });

				// The store's own details are shown here, which is why the generic prompt below is
				// suppressed.
				await ErrorNotificationService.DisplayErrorMessageWithPromptAsync (FenraVel.Resx.Settings.Locale_PurchaseAddOns.PurchaseFailed_Caption, FenraVel.Resx.Settings.Locale_PurchaseAddOns.PurchaseFailed_Message + Environment.NewLine + Environment.NewLine + exception.UserFriendlyDetails, exception.UserFriendlyDetails);
				displayErrorMessage = false;
			}
			catch (OperationCanceledException exception)
			{
				GlobalServices.Analytics.TrackEvent ("InAppPurchaseDetail", "PurchaseAddOnCancelled", new Dictionary<string, string>
				                                                                                      {
				                                                                                      	{"HasInternet", isNetworkAvailable.ToString ()},
				                                                                                      	{"Product", productLevel},
				                                                                                      	{"ExceptionMessage", exception.Message},
				                                                                                      	{"Caller", callerMemberName},
				                                                                                      	{"CallerLineNum", callerLineNum.ToString ()},
				                                                                                      });
				// A cancelled purchase is logged, and no message is shown.
				displayErrorMessage = false;
			}
			catch (Exception exception)
			{
				GlobalServices.Analytics.TrackEvent ("ErrorUpgrading", "PurchaseAddOn", new Dictionary<string, string>
				                                                                        {
				                                                                        	{"Location", "2"},
				                                                                        	{"IsNetworkAvailable", isNetworkAvailable.ToString ()},
				                                                                        	{"Product", productLevel},
				                                                                        	{"ExceptionMessage", exception.Message},
				                                                                        	{"ExceptionType", exception.GetType ().Name},
				                                                                        	{"Caller", callerMemberName},
				                                                                        	{"CallerLineNum", callerLineNum.ToString ()},
				                                                                        });
				GlobalServices.Analytics.TrackError (exception, "method", "PurchaseAddOn", false);
				// The exception text becomes the details of the generic prompt that is shown after
				// busy state is cleared.
				errorMessage = exception.Message;
			}

			// Busy state is cleared before any prompt, so the overlay is gone when the message
			// appears.
			IsBusy = false;
			IsBusyMessage = string.Empty;

			if (result == null)
			{
				if (displayErrorMessage)
				{
					await ErrorNotificationService.DisplayErrorMessageWithPromptAsync (FenraVel.Resx.Settings.Locale_PurchaseAddOns.PurchaseFailed_Caption, FenraVel.Resx.Settings.Locale_PurchaseAddOns.PurchaseFailed_Message, errorMessage).ConfigureAwait (false);
				}

				return null;
			}

			// A pending purchase still counts as a result: the user is told, and the completion
			// message below is sent as well.
			if (result.IsTransactionPending)
			{
				await GlobalServices.NotificationService.DisplayMessageWithPromptAsync (FenraVel.Resx.Settings.Locale_PurchaseAddOns.TransactionPending_Caption, FenraVel.Resx.Settings.Locale_PurchaseAddOns.TransactionPending_Message, new[] {FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel});
			}

			Messenger.Default.Send (new PurchaseCompleteMessage ());

			return result;
		}

		/// <summary>
		/// Wraps the trial service call in busy state. On success it sends
		/// RefreshAddOnStatusMessage(true); a failed start sends nothing.
		/// </summary>
		private async Task<bool> StartTrial (AddOnProduct addOnProduct)
		{
			IsBusy = true;
			var isTrialStarted = await _trialService.StartTrial (addOnProduct);
			IsBusy = false;
			if (isTrialStarted)
			{
				Messenger.Default.Send (new RefreshAddOnStatusMessage (true));
			}

			return isTrialStarted;
		}

		#endregion

		#region Commands

		public RelayCommand RestorePreviousPurchasesCommand
		{
			// Built once and cached on first read.
			get { return _restorePreviousPurchasesCommand ?? (_restorePreviousPurchasesCommand = new RelayCommand (async () => await RestorePreviousPurchases ())); }
		}

		public async Task RestorePreviousPurchases ()
		{
			// Restore works only when the marketplace service also implements
			// IRestorePreviousPurchases; otherwise the call returns without any busy state or
			// message.
			var restoreCallback = _marketplaceService as IRestorePreviousPurchases;
			if (restoreCallback == null)
				return;

			var itemsRestored = 0;

			bool errorOccurred = false;
			bool marketplaceErrorMessageDisplayed = false;

			IsBusyMessage = FenraVel.Resx.Settings.Locale_PurchaseAddOns.BusyMessage_RestoringPreviousPurchases;
			IsBusy = true;
			try
			{
				// The number of restored items; it stays 0 if the call throws.
				itemsRestored = await restoreCallback.RestorePreviousPurchases ();
			}
			catch (MarketplaceServiceException exception)
			{
				GlobalServices.Analytics.TrackError (exception, "method", "RestorePreviousPurchases", false);
				await ErrorNotificationService.DisplayErrorMessageWithPromptAsync (FenraVel.Resx.Locale_Main.GenericErrorOccurred_NotificationCaption, FenraVel.Resx.Settings.Locale_PurchaseAddOns.iOSMarketplace_RestoreFailed + Environment.NewLine + Environment.NewLine + exception.UserFriendlyDetails, exception.UserFriendlyDetails);
				// Records that the store's own failure text has already been shown, so the generic
				// restore-failed prompt below is not repeated.
				marketplaceErrorMessageDisplayed = true;
			}
			catch (Exception exception)
			{
				GlobalServices.Analytics.TrackError (exception, "method", "RestorePreviousPurchases", false);
				// Set only by this general handler.
				errorOccurred = true;
			}
			IsBusy = false;
			IsBusyMessage = string.Empty;

			// The count shown may be 0. After the awaited prompt the app navigates to the main
			// page, and the status refresh message is sent only when at least one item was
			// restored.
			if (!errorOccurred)
			{
				await GlobalServices.NotificationService.DisplayMessageWithPromptAsync (FenraVel.Resx.Settings.Locale_PurchaseAddOns.RestorePurchases_SuccessNotification_Caption, string.Format (FenraVel.Resx.Settings.Locale_PurchaseAddOns.RestorePurchases_SuccessNotification_Message, itemsRestored), new[] {FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel});
				await NavigationService.NavigateToAsync (GlobalConstants.Pages.MainPage);

				if (itemsRestored > 0)
				{
					Messenger.Default.Send (new RefreshAddOnStatusMessage (false));
				}
			}
			else if (!marketplaceErrorMessageDisplayed)
			{
				// Reached only after the general handler ran; the restore-failed text serves as
				// both the message and the details.
				await ErrorNotificationService.DisplayErrorMessageWithPromptAsync (FenraVel.Resx.Locale_Main.GenericErrorOccurred_NotificationCaption, FenraVel.Resx.Settings.Locale_PurchaseAddOns.iOSMarketplace_RestoreFailed, FenraVel.Resx.Settings.Locale_PurchaseAddOns.iOSMarketplace_RestoreFailed);
			}
		}

		/// <summary>
		/// Starts a Pro trial from the Pro product in AddOnProducts, so RefreshAddOns must have
		/// loaded that product first. Returns false when the product is missing or the trial did
		/// not start.
		/// </summary>
		public async Task<bool> StartProTrial ()
		{
			//determining whether the attempt to start the trial is for extension for analytics purposes
			var isExtension = GetProTrials ().Any ();
			var proTrialCandidate = AddOnProducts.FirstOrDefault (p => p.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.IAPPro);

			if (proTrialCandidate == null)
			{
				// A missing Pro product is recorded as an error but reported to the caller only as
				// false.
				GlobalServices.Analytics.TrackError (new KeyNotFoundException ("Pro IAP not found in list."), "Method", "StartProTrial", true);
				return false;
			}

			if (!await StartTrial (proTrialCandidate.AddOnProduct))
			{
				return false;
			}

			// isExtension was taken before the trial started, from the existing Pro trial records,
			// so it tells receivers whether this start extends an earlier trial.
			Messenger.Default.Send (new DisplayTrialStartedMessage (isExtension));

			// Clear the decisions the user made to ignore the dialogs to indicate trial expired.
			var appSettings = GlobalSettings.AppSettings;
			var marketingAnalytics = appSettings.MarketingAnalytics;
			// Both records are reset to null and saved before MarketingAnalyticsChangedMessage is
			// sent.
			marketingAnalytics.LastDisplayedTrialExpiredFromTile = null;
			marketingAnalytics.LastClosedTrialExpiredTile = null;
			await appSettings.SaveMarketingAnalytics ();

			Messenger.Default.Send (new MarketingAnalyticsChangedMessage ());

			return true;
		}

		/// <summary>
		/// Returns a new list of the user's Pro trial records, or an empty list when IAPTrials is
		/// null.
		/// </summary>
		public List<IAPTrial> GetProTrials ()
		{
			var appSettings = GlobalSettings.AppSettings;

			var user = appSettings.UserAccount;

			if (user.IAPTrials == null)
				return new List<IAPTrial> ();

			return user.IAPTrials.Where (t => t.AppPurchaseLevel == AppPurchaseLevelEnum.IAPPro).ToList ();
		}

		/// <summary>
		/// Wraps each store product with its display copy, sort Order and Pro-included order, and
		/// adds the trial banner when eligible. Returns a new list sorted by Order: AdFree 1,
		/// Export 2, BabyCare 3, MilkBank 4, AllStats 5, Health 6, Pro 7, Family 8, trial banner 9.
		/// </summary>
		private List<ViewableAddOnProduct> CreateViewableAddOnProducts (IList<AddOnProduct> addOnProducts)
		{
			var viewableAddOnProducts = new List<ViewableAddOnProduct> ();
			foreach (var addOnProduct in addOnProducts)
			{
				var viewableProduct = new ViewableAddOnProduct
				                      {
				                      	AddOnProduct = addOnProduct,
										HeadlineHtml = ProductOfferCopyGenerator.GetHeadlineForProduct(addOnProduct.AppPurchaseLevelEnum, true)
				                      };

				switch (addOnProduct.AppPurchaseLevelEnum)
				{
					case AppPurchaseLevelEnum.ProFamily:
						// Pro and Family are flagged IsPro, which keeps them out of
						// AddOnProductsIncludedInPro, so they need no
						// OrderForProductsIncludedInProList.
						viewableProduct.IsPro = true;
						viewableProduct.Title = Locale_UpgradeToProProductDetails.ProFamily_Title;
						viewableProduct.Details = Locale_UpgradeToProProductDetails.ProFamily_Details;
						viewableProduct.Order = 8;
						viewableProduct.ImagePath = "UpgradeAllBalloons.png";
						viewableProduct.Color = "#78BEE3";

						break;

					case AppPurchaseLevelEnum.IAPPro:
						viewableProduct.IsPro = true;
						viewableProduct.Title = Locale_UpgradeToProProductDetails.Pro_Title;
						viewableProduct.Details = Locale_UpgradeToProProductDetails.Pro_Details;
						viewableProduct.Order = 7;
						viewableProduct.ImagePath = "UpgradeAllBalloons.png";
						viewableProduct.Color = "#78BEE3";
						break;

					case AppPurchaseLevelEnum.AdFree:
						viewableProduct.Title = Locale_UpgradeToProProductDetails.AdFree_Title;
						viewableProduct.Details = Locale_UpgradeToProProductDetails.AdFree_Details;
						viewableProduct.Order = 1;
						viewableProduct.OrderForProductsIncludedInProList = 6;
						viewableProduct.ImagePath = "UpgradeBlueBalloon.png";
						viewableProduct.Color = "#78BEE3";
						break;

					case AppPurchaseLevelEnum.Health:
						viewableProduct.Title = Locale_UpgradeToProProductDetails.Health_Title;
						viewableProduct.Details = Locale_UpgradeToProProductDetails.Health_Details;
						viewableProduct.Order = 6;
						viewableProduct.OrderForProductsIncludedInProList = 1;
						viewableProduct.ImagePath = "UpgradePinkBalloon.png";
						viewableProduct.Color = "#9E4D66";
						break;

					case AppPurchaseLevelEnum.Export:
						viewableProduct.Title = Locale_UpgradeToProProductDetails.Export_Title;
						viewableProduct.Details = Locale_UpgradeToProProductDetails.Export_Details;
						viewableProduct.Order = 2;
						viewableProduct.OrderForProductsIncludedInProList = 5;
						viewableProduct.ImagePath = "UpgradePurpleBalloon.png";
						viewableProduct.Color = "#87509B";
						break;

					case AppPurchaseLevelEnum.AllStats:
						viewableProduct.Title = Locale_UpgradeToProProductDetails.AllStats_Title;
						viewableProduct.Details = Locale_UpgradeToProProductDetails.AllStats_Details;
						viewableProduct.Order = 5;
						viewableProduct.OrderForProductsIncludedInProList = 4;
						viewableProduct.ImagePath = "UpgradeBlueBalloon.png";
						viewableProduct.Color = "#78BEE3";
						break;

					case AppPurchaseLevelEnum.BabyCare:
						viewableProduct.Title = Locale_UpgradeToProProductDetails.BabyCare_Title;
						viewableProduct.Details = Locale_UpgradeToProProductDetails.BabyCare_Details;
						viewableProduct.Order = 3;
						viewableProduct.OrderForProductsIncludedInProList = 2;
						viewableProduct.ImagePath = "UpgradePinkBalloon.png";
						viewableProduct.Color = "#9E4D66";
						break;

					case AppPurchaseLevelEnum.MilkBank:
						viewableProduct.Title = Locale_UpgradeToProProductDetails.MilkBank_Title;
						viewableProduct.Details = Locale_UpgradeToProProductDetails.MilkBank_Details;
						viewableProduct.Order = 4;
						viewableProduct.OrderForProductsIncludedInProList = 7;
						viewableProduct.ImagePath = "UpgradePinkBalloon.png";
						viewableProduct.Color = "#9E4D66";
						break;

					// A level with no case is still added, with only AddOnProduct and HeadlineHtml
					// set; Debugger.Break stops an attached debugger here.
					default:
						Debugger.Break ();
						break;
				}

				viewableAddOnProducts.Add (viewableProduct);
			}

			// Add trial banner only if they hadn't had a trial of this yet
			if (addOnProducts.Any (p => p.AppPurchaseLevelEnum == AppPurchaseLevelEnum.IAPPro) && !GetProTrials ().Any())
			{
				// The banner is a display-only item. Its placeholder AddOnProduct reuses
				// CalculatedValue and Price to carry the two parts of the banner text. IsTrial is
				// what the purchase, Pro-included and ownership steps check to recognise this
				// entry.
				var viewableProduct = new ViewableAddOnProduct
				                      {
				                      	AddOnProduct = new AddOnProduct
				                      	               {
				                      	               	CalculatedValue = Locale_UpgradeToProProductDetails.Trial_Banner_Part1,
				                      	               	Price = Locale_UpgradeToProProductDetails.Trial_Banner_Part2,
				                      	               },
				                      	Title = Locale_UpgradeToProProductDetails.Trial_Title,
				                      	Details = Locale_UpgradeToProProductDetails.Trial_Details,
										HeadlineHtml = Locale_UpgradeOffer.Trial_Headline_Html,
				                      	IsTrial = true,
				                      	Order = 9,
				                      	ImagePath = "UpgradeAllBalloons.png",
				                      	Color = "#78BEE3"
				                      };

				viewableAddOnProducts.Add (viewableProduct);
			}

			//lastly sort them by the order in which they need to displayed on the screen so that they're naturally always sorted
			return (viewableAddOnProducts.OrderBy (i => i.Order)).ToList();
		}

		/// <summary>
		/// Chooses the first selection from the launch flags in a fixed priority; Health and
		/// PediatricianReport both select the Health product, and with no matching flag Pro is
		/// chosen. If the chosen product is not in the list, for example because an owned add-on
		/// was removed, the first item is used instead. An empty list leaves the selection null.
		/// </summary>
		public void DefaultSelectedItem ()
		{
			ViewableAddOnProduct productToSelect = null;
			if (IsLaunchedFromExport)
			{
				productToSelect = AddOnProducts.FirstOrDefault (p => p.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.Export);
			}
			else if (IsLaunchedFromStatsAndTrends)
			{
				productToSelect = AddOnProducts.FirstOrDefault (p => p.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.AllStats);
			}
			else if (IsLaunchedFromBabyCare)
			{
				productToSelect = AddOnProducts.FirstOrDefault (p => p.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.BabyCare);
			}
			else if (IsLaunchedFromHealth || IsLaunchedFromPediatricianReport)
			{
				productToSelect = AddOnProducts.FirstOrDefault (p => p.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.Health);
			}
			else if (IsLaunchedFromMilkBank)
			{
				productToSelect = AddOnProducts.FirstOrDefault (p => p.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.MilkBank);
			}
			else
			{
				productToSelect = AddOnProducts.FirstOrDefault (p => p.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.IAPPro);
			}

			if (productToSelect == null)
				productToSelect = AddOnProducts.FirstOrDefault ();

			// The setter also updates SelectedProductIndex.
			SelectedAddOnProduct = productToSelect;
		}

		/// <summary>
		/// Gets or sets AddOnProductPro property.
		/// </summary>
		public AddOnProduct AddOnProductPro
		{
			get { return _addOnProductPro; }
			set
			{
				if (_addOnProductPro == value)
					return;

				_addOnProductPro = value;
				RaisePropertyChanged ("AddOnProductPro");
				// ProPrice depends on this value, so it is announced too.
				RaisePropertyChanged ("ProPrice");
			}
		}

		/// <summary>
		/// Empty while a refresh is running, the store's Pro price string once loaded, and the paid
		/// label when no Pro product came back.
		/// </summary>
		public string ProPrice
		{
			get
			{
				if (IsBusyRefreshingAddOns)
					return string.Empty;

				return AddOnProductPro != null
					? AddOnProductPro.Price
					: Locale_UpgradeToPro.Paid_Label;
			}
		}

		public RelayCommand PurchaseSelectedProductCommand
		{
			// A new command is built on every read, unlike RestorePreviousPurchasesCommand. It
			// passes no product and the offer type Unknown, so, apart from the pending and trial
			// cases, only Family is bought directly and any other selection produces an upsell
			// message.
			get { return new RelayCommand(async () => await PurchaseOrUpsellOrStartTrialForSelectedProduct(null, UpgradeOfferTypeEnum.Unknown, "PurchaseSelectedProductCommand", 1051)); }
		}


		public RelayCommand DisplaySelectedProductOfferDetailsCommand
		{
			// Also rebuilt on every read.
			get { return new RelayCommand(async () => await DisplaySelectedProductOfferDetails()); }
		}


		/// <summary>
		/// Sends one offer message for the current selection: Family details, the Pro trial offer,
		/// Pro details or non-Pro details. SelectedAddOnProduct must not be null, because its
		/// AddOnProduct is read without a check. It shares the IsBusyDisplayingOffer guard with the
		/// upsell path and, while the guard is set, returns a completed task without sending
		/// anything.
		/// </summary>
		private Task DisplaySelectedProductOfferDetails()
		{
			if (IsBusyDisplayingOffer)
			{
				return Task.FromResult(true);
			}

			IsBusyDisplayingOffer = true;
			if (SelectedAddOnProduct.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.ProFamily)
			{
				Messenger.Default.Send(new DisplayUpgradeOrUpsellOfferMessage(this, UpgradeOfferTypeEnum.ProductDetailsProFamily));
			}
			else if (SelectedAddOnProduct.IsTrial)
			{
				Messenger.Default.Send(new DisplayUpgradeOrUpsellOfferMessage(this, UpgradeOfferTypeEnum.ProTrial));
			}
			else
			{
				var upgradeType = (SelectedAddOnProduct.AddOnProduct.AppPurchaseLevelEnum == AppPurchaseLevelEnum.IAPPro ? UpgradeOfferTypeEnum.ProductDetailsPro : UpgradeOfferTypeEnum.ProductDetailsNonPro);
				Messenger.Default.Send(new DisplayUpgradeOrUpsellOfferMessage(this, upgradeType));
			}
			return Task.FromResult(true);
		}

		#endregion
	}
}
