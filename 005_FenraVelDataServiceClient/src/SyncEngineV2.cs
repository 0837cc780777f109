/*
 * Holds the container, instance id and session id for a sync run, and sets the service endpoint
 * during construction. PerformSync runs GetAndProcessCloudData and returns nothing.
 */
using System;
using FenraVel.Contracts.Services;

namespace FenraVel.DataServiceClient
{
	public partial class SyncEngineV2
	{
		private readonly IContainerLocator _containerLocator;
		private readonly string _instanceId;
		private readonly string _userSessionId;

		private Uri _serviceURI;

        public SyncEngineV2(IContainerLocator containerLocator, string instanceId, string userSessionId)
		{
			_containerLocator = containerLocator;
			_instanceId = instanceId;
			_userSessionId = userSessionId;

		    // Runs last in the constructor, so the endpoint is set before any other member can use
		    // it.
		    ConfigureURI();
		}

	    private void ConfigureURI()
		{
			_serviceURI = new Uri("https://data.syncservice.example/SyncService.svc");
		}

		public void PerformSync()
		{ 
		   GetAndProcessCloudData();
		}
    }
}
