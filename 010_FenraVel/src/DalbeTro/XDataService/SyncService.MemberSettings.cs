/*
 * Pushes member share settings marked for sending to an OData data service, and pulls server
 * resources back into local entities. SendMemberSettingsToServer takes each share whose settings
 * are marked for sending. It loads and updates the matching server record, or adds a new one, then
 * saves and checks every response status. Finally it copies the server state back into the local
 * object. ForResourceFromServer loads a query across all continuation pages, separates
 * soft-deleted ids from live entities, converts the live ones with an adapter resolved from the
 * container, and reports the latest sync time.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.Common;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.DataServiceClient.SyncService.Contracts;
using FenraVel.DataServiceClient.SyncService.Settings.Base;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using DalbeTro.XDataService.POCOToDTOAdapters.Sharing;

namespace DalbeTro.XDataService
{
	public partial class SyncService : ISyncService
	{
		/// <summary>
		/// Get shares with send to server = true
		///		Load from server, update the existing; or if not exists, create new
		/// </summary>
		public async Task<bool> SendMemberSettingsToServer(string userSessionId, IList<FamilyShare> memberOfShares)
		{
			// Stays false when no share qualifies or every existing setting is missing on the
			// server; becomes true once any setting is saved and copied back.
			var isSynced = false;

			var context = CreateContext(userSessionId);

			// Undeterminable if setting is for ready only, so we'll get all and filter it in the next loop
			var sharesForServer = memberOfShares.Where(s => s.MemberShareSettings != null && s.MemberShareSettings.SendToServer);

			foreach(var share in sharesForServer)
			{
				var localSetting = share.MemberShareSettings;

				// An empty Guid marks a setting never saved to the server, so it takes the add
				// path instead of the query.
				var isExists = localSetting.Id != Guid.Empty;

				ShareMemberSetting serverShareMemberSetting;

				if (isExists)
				{
					var query	= (DataServiceQuery<ShareMemberSetting>)context.ShareMemberSettings
													.Expand("ShareMemberChildSettings,ShareMemberActivityNotificationSettings")
													.Where(s => s.Id == localSetting.Id)
													;

					var queryResult = await Task.Run(() => query.Execute()).ConfigureAwait(false);

					serverShareMemberSetting = queryResult.FirstOrDefault();

					// A setting whose id is not found on the server is skipped, not recreated.
					if(serverShareMemberSetting == null)
						continue;

					context.UpdateObject(serverShareMemberSetting);
				}
				else
				{
					serverShareMemberSetting = new ShareMemberSetting();

					context.AddToShareMemberSettings(serverShareMemberSetting);
				}

				MemberShareSettingsAdapter.ToDTO(share.MemberShareSettings, serverShareMemberSetting, context);

				// Saves everything the shared context is tracking, once per share.
				var response = await Task.Run(() => context.SaveChanges()).ConfigureAwait(false);

				if (response == null)
					throw new NullReferenceException("No response from context.SaveChanges");

				// Any status outside 200–299, such as 404 or 500, throws that operation's error
				// and ends the whole loop.
				var exceptions = from serverResponse in response
													where serverResponse.StatusCode > 299 || serverResponse.StatusCode < 200
													select serverResponse;

				foreach (var ex in exceptions)
					throw ex.Error;

				if (isExists)
				{
					// Existing records are read again after saving so ToPOCO sees the server state
					// with its expanded child collections; new records use the object that was
					// just added.
					var query = (DataServiceQuery<ShareMemberSetting>)context.ShareMemberSettings
													.Expand("ShareMemberChildSettings,ShareMemberActivityNotificationSettings")
													.Where(s => s.Id == localSetting.Id)
													;

					var response1st = await Task.Run(() => query.Execute()).ConfigureAwait(false);

					serverShareMemberSetting = response1st.FirstOrDefault();
				}

				// Sync back
				MemberShareSettingsAdapter.ToPOCO(serverShareMemberSetting, localSetting);

				isSynced = true;
			}

			return isSynced;
		}

		public async Task<SyncQueryResponse<T>> ForResourceFromServer<T, TS>(DataServiceQuery<TS> subquery, FenraVelEntities context)
						where T : IEntity, new()
						where TS : IServerEntity
		{
			var query	= new SyncQueryResponse<T>();

			var adapter	= _serviceDIcontainer.Resolve<IPOCOToDTOConverter<TS, T>>();

			var dataServiceCollection = new DataServiceCollection<TS>(context);

			try
			{
				// Need to run the query synchronously in a background thread, otherwise xamarin gives error.
				await Task.Run(() => dataServiceCollection.Load(subquery)).ConfigureAwait(false);

				// Keeps loading continuation pages until the server returns no next link, so the
				// collection holds every page.
				while (dataServiceCollection.Continuation != null)
				{
					await Task.Run(() => dataServiceCollection.Load(context.Execute<TS>(dataServiceCollection.Continuation))).ConfigureAwait(false);
				}
			}
			catch(Exception ex)
			{
				// On failure the response returns with IsSuccess unset and the inner exception
				// when there is one.
				query.Exception	= ex.InnerException ?? ex;

				return query;
			}

			// An empty result counts as success with no entities, deleted ids or LastSyncedOn.
			if(dataServiceCollection.Count == 0)
			{
				query.IsSuccess	= true;

				return query;
			}

			// Checked once on the type, so DeletedIds is filled only for soft-deletable entity
			// types.
			var isSoftDelete	= typeof(ISoftDeleteServerEntity).IsAssignableFrom(typeof(TS));

			if(isSoftDelete)
			{
				query.DeletedIds	= dataServiceCollection.OfType<ISoftDeleteServerEntity>().Where(a => a.IsDeleted).Select(a => a.Id).ToList();
			}

			// Example: with three loaded items of which one IsDeleted, DeletedIds gets one id and
			// Entities gets two converted objects.
			query.Entities	= dataServiceCollection
														.Where(a => !isSoftDelete || !((ISoftDeleteServerEntity)a).IsDeleted)
														.Select(
																										entity => { var local = new T(); adapter.ToPOCO(entity, local); return local; }
														)
														.ToList();

			query.IsSuccess	= true;
			// Max includes deleted items, so the sync time also moves past deletions.
			query.LastSyncedOn	= dataServiceCollection.Max(a => a.LastSyncedOn);

			return query;
		}
	}
}
