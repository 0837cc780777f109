/*
 * Uses the template container for ArticleListItem data and gives each generated item cell ten
 * units of padding on every side.
 */
using DalbeTro.Common.CustomControls.Rotators;
using Xamarin.Forms;

namespace DalbeTro.Chat.Common.CustomControls.Rotators
{
    /// <summary>
    /// Generic control for showing related articles.
    /// </summary>
    public class RelatedArticlesItemsRotator : DynamicTemplateContainer<ArticleListItem>
    {
        #region Constructor

        public RelatedArticlesItemsRotator()
        {           
            this.ItemTemplatePadding = new Thickness(10);
        }

        #endregion Constructor
    }
}
