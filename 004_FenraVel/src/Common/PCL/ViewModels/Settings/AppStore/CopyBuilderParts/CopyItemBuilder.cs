/*
 * Collects an ordered list of CopyItem entries for page copy: HTML titles and bodies, images, FAQ
 * pairs, reviews and spacers. Each Append method adds one item at the end, so the order of calls
 * sets the order of items. Only AppendHtml and its wrappers pass text through CleanBodyCopy; FAQ
 * and review text is stored as given.
 */
using System;
using System.Collections.Generic;
using FenraVel.Contracts.Enums;
using FenraVel.Resx.Settings.AppStore;

namespace FenraVel.Common.PCL.ViewModels.Settings.AppStore.CopyBuilderParts
{
	public class CopyItemBuilder
	{
		/// <summary>
		/// GetItems returns this list itself, so items appended later also show up for any caller
		/// already holding it.
		/// </summary>
		private readonly List<CopyItem> _items = new List<CopyItem>();

		public void AppendHtml(String html, CopyTypeEnum copyTypeEnum)
		{
			var item = new CopyItem
			{
				Html = CleanBodyCopy(html),
				Type = copyTypeEnum
			};

			_items.Add(item);
		}

		public void AppendProductTitle(String html)
		{
			AppendHtml(html, CopyTypeEnum.ProductTitle);
		}

		public void AppendHtmlBody(String html)
		{
			AppendHtml(html, CopyTypeEnum.Body);
		}

		public void AppendImage(String path)
		{
			AppendImageInternal(path, CopyTypeEnum.Image);
		}

		public void AppendLargeImage(String path)
		{
			AppendImageInternal(path, CopyTypeEnum.LargeImage);
		}

		public void AppendFaq(String questionHtml, String answerHtml, bool showContactUsButton = false)
		{
			_items.Add(new CopyItem
			{
				QuestionHtml = questionHtml,
				AnswerHtml = answerHtml,
				Type = CopyTypeEnum.Faq,
				ShowContactUsButton = showContactUsButton
			});
		}

		public List<CopyItem> GetItems()
		{
			return _items;
		}

		public void AppendCopyItemBuilder(CopyItemBuilder builder)
		{
			// The other builder's items are added after the current ones, keeping their order.
			_items.AddRange(builder.GetItems());
		}

		private void AppendImageInternal(String path, CopyTypeEnum copyTypeEnum)
		{
			var item = new CopyItem
			{
				Path = path,
				Type = copyTypeEnum
			};

			_items.Add(item);
		}

		public void AppendReviewIntro(AppPurchaseLevelEnum appPurchaseLevelEnum)
		{
			// An Unknown purchase level picks the moms label; any other level picks the parents
			// label.
			var copy = appPurchaseLevelEnum == AppPurchaseLevelEnum.Unknown
				? Locale_UpgradeOffer.ProveByMoms_HtmlLabel
				: Locale_UpgradeOffer.ProveByParents_HtmlLabel;

			_items.Add(new CopyItem
			{
				Type = CopyTypeEnum.ReviewIntro,
				ReviewIntroHtml = copy
			});
		}

		public void AppendReview(String title, String userName, String shortBody, String body)
		{
			_items.Add(new CopyItem
			{
				Type = CopyTypeEnum.Review,
				ReviewTitle = title,
				ReviewUserName = userName,
				ReviewShortBody = shortBody,
				ReviewBody = body
			});
		}

		public void AppendSpacer()
		{
			_items.Add(new CopyItem
				{
					Type = CopyTypeEnum.Spacer
				});
		}

		/// <summary>
		/// Wraps each "&lt;br&gt;&lt;br&gt;" in small tags, so "a&lt;br&gt;&lt;br&gt;b" becomes
		/// "a&lt;small&gt;&lt;br&gt;&lt;br&gt;&lt;/small&gt;b"; a null input throws.
		/// </summary>
		public static String CleanBodyCopy(String input)
		{
			return input.Replace("<br><br>", "<small><br><br></small>");
		}
	}
}
