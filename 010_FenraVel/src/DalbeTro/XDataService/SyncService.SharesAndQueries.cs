/*
 * Pushes family-share edits to the data service, pulls member share settings newer than the
 * client's latest sync, deletes or soft-deletes one server entity by id, and turns server query
 * results into client entities. Each method creates or receives a context and runs the blocking
 * data-service calls (ToList, Load, SaveChanges) on Task.Run. After a save, any operation status
 * outside 200–299 counts as a failure. Share and settings data are copied between client models
 * and server entities by adapters, and the generic methods get their settings and converters from
 * the DI container. AddOrUpdateFamilyShare throws on failure, while the delete and query methods
 * put the error in their response object.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Funq;
using Newtonsoft.Json;
using FenraVel.Common;
using FenraVel.Common.PCL.Contracts;
using FenraVel.Common.PCL.Contracts.Models.Activity;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.DataServiceClient;
using FenraVel.DataServiceClient.Common;
using FenraVel.DataServiceClient.Contracts;
using FenraVel.DataServiceClient.SyncService;
using FenraVel.DataServiceClient.SyncService.Contracts;
using FenraVel.DataServiceClient.SyncService.Settings.Base;
using DalbeTro.XDataService.POCOToDTOAdapters.Sharing;

namespace DalbeTro.XDataService {
	public partial class SyncService:ISyncService {
		#region shares
		/// <summary>
		/// Save changes in a share.
		/// </summary>
		/// <param name="clientShare"></param>
		/// <param name="updateStatusAndMemberId"></param>
		/// <param name="userSessionId"></param>
		/// <param name="userId"></param>
		/// <returns></returns>
		public async Task AddOrUpdateFamilyShare(string userSessionId, Guid userId, FamilyShare clientShare, bool updateStatusAndMemberId) {
			// Verify incoming share
			if(clientShare.Id == Guid.Empty && updateStatusAndMemberId){
				// A share with an empty Id has no server record whose status or member could
				// change, so only the full-update path can create a share.
				throw new ArgumentException("Cannot update status and MemberId for a share with no existing id.","clientShare");
			}

			// Both the insert and update paths track their entity on this context, which
			// SaveChanges later sends.
			var context = this.CreateContext(userSessionId, null); // We need a context in all cases.

			#region Get server entity
			ShareFamilyUser serverShare = null; // Output of following block is serverShare.

			// A non-empty Id means an existing share is edited; the Expand calls load its child
			// accesses, their activity accesses and its family activity accesses along with it.
			if (clientShare.Id != Guid.Empty) {
				// Get the share from the server that we want to edit.

				var query4 =
				 context.ShareFamilyUsers
				     .Expand("ShareChildAccesses/ShareChildActivityAccesses")
				     .Expand("ShareFamilyActivityAccesses")
				     .Where(s => (s.Id == clientShare.Id));

				ICollection<ShareFamilyUser> serverShares;
				try {
					// The query runs synchronously inside ToList, so it is moved onto the thread
					// pool.
					serverShares =
						await Task<List<ShareFamilyUser>>
							  .Run(() => query4.ToList()).ConfigureAwait(false);
				} catch (Exception ex) {
					throw ex;
				}

				// The Id must match exactly one share. Zero matches raises KeyNotFoundException,
				// and the message carries the count, for example "(0)".
				if (serverShares.Count != 1) {
					throw new KeyNotFoundException(string.Format("Share not found on server. ({0})", serverShares.Count));
				}

				serverShare = serverShares.First();
			}else{
				// An empty Id creates a new entity and adds it to the context, so SaveChanges
				// inserts it.
				serverShare = new ShareFamilyUser();
				context.AddToShareFamilyUsers(serverShare);
			}
			#endregion Get server entity
			#region Update server entity from client
			// Local time, set on the client object before it is copied to the server entity.
			clientShare.LastUpdatedOn = DateTime.Now;

			// This path copies only status and member id. An empty client UserId leaves the stored
			// MemberId unchanged, so it never clears the member.
			if (updateStatusAndMemberId){
				serverShare.Status = (short)clientShare.ShareStatus;
				if(clientShare.UserId != serverShare.MemberId){
					if (clientShare.UserId != Guid.Empty) {
						serverShare.MemberId = clientShare.UserId;
					}
				}
			}else{
				/* Update all but UserId and Status. Also update decendent acccesses.*/
				FamilyShareAdapter.ToDTO(clientShare, serverShare, context);
			}

			context.UpdateObject(serverShare);
			#endregion Update server entity from client

			DataServiceResponse response=null;
			try{
				response =
					await
						Task<DataServiceResponse>
							.Run(() =>  context.SaveChanges()
							).ConfigureAwait(false);
			}catch(Exception ex){
				// A failed save is usually wrapped, so the inner exception is rethrown when there
				// is one.
				throw ex.InnerException??ex;
			}

			if(response==null){
				throw new NullReferenceException("No response from context.SaveChanges. AddOrUpdateFamilyShare");
			}
			// The first operation with a status outside 200–299, for example 404, throws its
			// Error.
			foreach (var operationResponse in response) {
				if (operationResponse.StatusCode > 299 || operationResponse.StatusCode < 200) {
					throw operationResponse.Error;
				}
			}

			// Copies the saved server entity back so the caller's object matches what was stored.
			FamilyShareAdapter.ToPOCO(serverShare,clientShare);
		}
		/// <summary>
		/// Get the member share settings for the given shares.
		/// </summary>
		/// <param name="userSessionId"></param>
		/// <param name="memberOfShares"></param>
		/// <returns></returns>
		public async Task<bool> GetAndProcessServerMemberSettings(string userSessionId, IList<FamilyShare> memberOfShares) {
			var context = this.CreateContext(userSessionId, null);

			// One Expand call with a comma-separated list loads both child collections.
			IQueryable<ShareMemberSetting> query = context.ShareMemberSettings.Expand(nameof(ShareMemberSetting.ShareMemberChildSettings)+","
				+nameof(ShareMemberSetting.ShareMemberActivityNotificationSettings));

			if (memberOfShares.Any()) {
					// A share without settings counts as DateTime's default. With LastSyncedOn
					// values of 10:00 and 11:00, only settings synced after 11:00 are fetched. If
					// no share has settings, no filter is added and all settings are fetched.
					var maxLastSync = memberOfShares.Max(s => {
						if (s.MemberShareSettings != null) {
							return s.MemberShareSettings.LastSyncedOn;
						}
						return default(DateTime);
					});
					if (maxLastSync != default(DateTime)) {
						query = query.Where(s => s.LastSyncedOn > maxLastSync);
					}
				}



			var serverSettingsCollection = new DataServiceCollection<ShareMemberSetting>(context);

			var loadOperation1 = Task.Run(() => serverSettingsCollection.Load(query)).ConfigureAwait(false);
			await loadOperation1;

			// The server pages its results. A non-null Continuation means more pages remain, and
			// each Load adds them to the same collection.
			while (serverSettingsCollection.Continuation != null) {
				var loadOperation2 = Task.Run(
					() => serverSettingsCollection.Load(context.Execute<ShareMemberSetting>(serverSettingsCollection.Continuation))).ConfigureAwait(false);
				await loadOperation2;
			}

			var serverSettingsChanged = false;
			if (serverSettingsCollection.Count > 0) {
				foreach (var serverSetting in serverSettingsCollection) {
					// Settings are matched to shares by share Id. Settings for shares not in the
					// list are ignored.
					var entity =
						memberOfShares.FirstOrDefault(
							s => s.Id == serverSetting.ShareFamilyUserId);

					if (entity != null) {
						// Found share in our list, so we include these settings.
						// Settings
						var clientSetting = new MemberShareSettings();
						// A fresh settings object replaces the share's existing settings instead
						// of being merged into them.
						DalbeTro.XDataService.POCOToDTOAdapters.Sharing.MemberShareSettingsAdapter.ToPOCO(serverSetting, clientSetting);

						entity.MemberShareSettings = clientSetting;

						serverSettingsChanged = true;
					}
				}
			}

			// True when at least one share received new settings.
			return serverSettingsChanged;
		
		}

		/// <summary>
		/// Delete the server entity with the given entity id. Soft-deletable entities are marked as deleted instead.
		/// </summary>
		/// <param name="entityId"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		public async Task<SyncResponse<T>> DeleteActivityInCloud<T, TS>(Guid entityId, PostParam<T> param) 
			where TS : IServerEntity,new() 
			where T:IEntity 
		{

			var response = new SyncResponse<T>();
			var context = this.CreateContext(param.UserSessionId, null);

			/* Settings */
			var settings = this._serviceDIcontainer.Resolve<ISyncEntitySettings<TS>>();
			/* Collections */
			var dataServiceCollection = new DataServiceCollection<TS>(context);

			// Load failures go back in response.Exception instead of being thrown.
			try {
				// get by Id
				var query =
					context
							.CreateQuery<TS>(settings.ServerObjectName)
							.Where(a => a.Id == entityId);

				// ASYNC: Load them.
				var loadOperation =
					Task
						.Run(
							() => dataServiceCollection.Load(query)
						)
						.ConfigureAwait(false);

				await loadOperation;

				while (dataServiceCollection.Continuation != null) {
					var loadOperation2 =
						Task
							.Run(
								() => dataServiceCollection.Load(context.Execute<TS>(dataServiceCollection.Continuation))
							)
							.ConfigureAwait(false);

					await loadOperation2;
				}
			} catch (Exception ex) {
				response.Exception = ex.InnerException ?? ex;
				return response;
			}
			// Checked once for the type. Soft-deletable entities keep their row, marked IsDeleted
			// and stamped with the calling instance. Other entities are deleted. If no entity
			// matches, nothing is changed before the save.
			var isSoftDelete = typeof(ISoftDeleteServerEntity).IsAssignableFrom(typeof(TS));
			foreach (var serverObject in dataServiceCollection) {
				if (isSoftDelete) {
					var soServerObject = (ISoftDeleteServerEntity)serverObject;
					soServerObject.IsDeleted = true;
					soServerObject.LastSyncedBy = param.InstanceId;
					context.UpdateObject(serverObject);
				} else {
					context.DeleteObject(serverObject);
				}
			}


			/* Call the server. */
			DataServiceResponse operationResponses=null ;
			try {
				operationResponses = await Task<DataServiceResponse>.Run(() => context.SaveChanges()).ConfigureAwait(false);
			} catch (Exception ex) {
				response.Exception = ex.InnerException ?? ex;
				return response;
			}

			// A null response sets an error only when none is recorded yet.
			if (operationResponses == null) {
				if (response.Exception == null) {
					response.Exception = new NullReferenceException("No response from context.SaveChanges");
				}
			} else {
				// When several operations fail, the last failing operation's error is the one
				// kept.
				foreach (var operationResponse in
						operationResponses.Where(
							response1 =>
							response1.StatusCode > 299 || response1.StatusCode < 200)) {

					response.Exception = operationResponse.Error;
				}

				// Success is reported only when no operation failed.
				if (response.Exception == null) {
					response.IsSuccess = true;
				}
			}

			/* Return */

			return response;

		}


		#endregion shares

		#region Query
		/// <summary>
		/// Runs the caller's query and converts each server entity into a new T with the converter
		/// resolved for the TS and T pair.
		/// </summary>
		public async Task<SyncQueryResponse<T>> GetServerEntityUpdates<T,TS>(DataServiceQuery<TS> subquery,
			FenraVelEntities context)
			where T : IEntity, new() where TS:IServerEntity {


			var response = new SyncQueryResponse<T>();
			var adapter = this._serviceDIcontainer.Resolve<IPOCOToDTOConverter<TS, T>>();

			try {
				// If ToList faults, the continuation's call to Result throws an
				// AggregateException, and awaiting surfaces it. The catch then unwraps one level
				// to get the original error.
				response.Entities =
					await 
						Task.Run(() => subquery.ToList())
									.ContinueWith(
										(tsList) => 
												tsList
													.Result.Select(
															ts=>{ var local = new T(); adapter.ToPOCO(ts, local); return local; }
														)
													.ToList()
									);
				// Set only after the query and every conversion have finished.
				response.IsSuccess = true;
			}catch(Exception ex){
				response.Exception = ex.InnerException??ex;
			}

			return response;
		}
		#endregion
	}

}
