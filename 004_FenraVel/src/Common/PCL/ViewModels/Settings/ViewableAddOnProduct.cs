/*
 * Holds display data for an add-on: the product plus image, color, title, details and headline
 * HTML, Pro and trial flags, and two order values. One order value is for the main list and one
 * for the list of products included in Pro; the class has no logic.
 */
using FenraVel.Contracts.Services.Marketplace;

namespace FenraVel.Common.PCL.ViewModels.Settings
{
    public class ViewableAddOnProduct
    {
        public AddOnProduct AddOnProduct { get; set; }
        public string ImagePath { get; set; }
        public string Color { get; set; }
        public string Title { get; set; }
        public string Details { get; set; }
        public string HeadlineHtml { get; set; }
        public bool IsPro { get; set; }
        public bool IsTrial { get; set; }
        public int Order { get; set; }
        public int OrderForProductsIncludedInProList { get; set; }
    }
}
