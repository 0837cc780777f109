/*
 * Maps a bath-time entry between the sync service entity and the app model in both directions,
 * after the base child-activity adapter has mapped its own part. On the service side, enum values
 * travel as decimals. Product usages are a list of strings on the model but separate child rows on
 * the service. ToDTO therefore queues deletion of every existing row in the data service context
 * and then queues one new row per product, and nothing here saves those changes.
 */
using System.Collections.ObjectModel;
using System.Data.Services.Client;
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.Models.BabyCare;
using FenraVel.Models.Enums.BabyCare;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.BabyCare
{
	public class BathTimeAdapter : BaseChildActivityAdapter<SyncService.BathTime, Models.BabyCare.BathTime>
	{
		public override void ToPOCO(SyncService.BathTime fromValue, Models.BabyCare.BathTime toValue)
		{
			base.ToPOCO(fromValue, toValue);

			toValue.Id = fromValue.Id;
			// The enum cast does not check the number, so a stored value with no matching member
			// comes through as an unnamed enum value.
			toValue.BathType = (BathTimeTypeEnum)fromValue.BathType;
			toValue.BathMethod = (BathTimeMethodEnum)fromValue.BathMethod;
			toValue.BabyMood = (BabyMoodEnum)fromValue.BabyMood;
			toValue.Comment = fromValue.Comment;
			// A null or empty incoming list leaves ProductUsages as it was rather than clearing
			// it.
			if (fromValue.BathTimeProductUsages != null && fromValue.BathTimeProductUsages.Count > 0)
			{
				toValue.ProductUsages = new ObservableCollection<string>();
				foreach (var productUsage in fromValue.BathTimeProductUsages)
					toValue.ProductUsages.Add(productUsage.Product);
			}

		}

		public override void ToDTO(Models.BabyCare.BathTime fromValue, SyncService.BathTime toValue, SyncService.FenraVelEntities context)
		{
			base.ToDTO(fromValue, toValue, context);

			toValue.Id = fromValue.Id;
			toValue.BathType = (decimal)fromValue.BathType;
			toValue.BathMethod = (decimal)fromValue.BathMethod;
			toValue.BabyMood = (decimal)fromValue.BabyMood;
			toValue.Comment = fromValue.Comment;
			if (toValue.BathTimeProductUsages.Count > 0)
			{
				foreach (var productUsage in toValue.BathTimeProductUsages)
					context.DeleteObject(productUsage);
			}

			if (fromValue.ProductUsages != null && fromValue.ProductUsages.Count > 0)
			{
				foreach (var product in fromValue.ProductUsages)
				{
					// Rows link to the parent only through BathTimeId, which is copied from the
					// model's Id.
					var bathTimeProductUsage = new SyncService.BathTimeProductUsage { Product = product, BathTimeId = fromValue.Id };
					context.AddToBathTimeProductUsages(bathTimeProductUsage);
					context.UpdateObject(bathTimeProductUsage);
				}
			}
		}
	}
}
