/*
 * Represents one submitted request together with a task that yields its response, identified by a
 * new GUID string. The first constructor runs the store's ExecuteRequest on the thread pool right
 * away. The second wraps a response that is already known. Status reports the state of that task.
 */
using System;
using System.Threading.Tasks;
using SAP.Data.OData.Metadata;
using SAP.Data.OData.Store;

namespace SAP.Data.OData.Offline.Store
{
	internal class RequestExecution : IODataRequestExecution
	{
		string uniqueId;
		IODataRequestParameters request;
		Task<IODataResponse> response;
		
		internal RequestExecution(IODataRequestParameters request, ODataOfflineStore store)
		{
			this.request = request;
			uniqueId = Guid.NewGuid().ToString();
			// The work starts as soon as the object is constructed; a failure in ExecuteRequest
			// surfaces as a faulted Response task, not as an exception from the constructor.
			response = Task.Run(() => store.ExecuteRequest(request));

		}

		internal RequestExecution(IODataRequestParameters request, IODataResponse response)
		{
			this.request = request;
			uniqueId = Guid.NewGuid().ToString();
			// Task.Run completes right away with the given response. Even so, Status can briefly
			// show the task as not yet finished.
			this.response = Task.Run(() => response);
		}

		public void Cancel()
		{
		}

		public IODataRequestParameters RequestParameters { get { return request; } }

		public Task<IODataResponse> Response { get { return response; } }

		public Task<IODataResponse> CacheResponse { get { return null; } }

		public string UniqueId { get { return uniqueId; } }

		public TaskStatus Status { get { return Response.Status; } }

		public bool IsPassive { get { return false; } }

		public bool IsPayloadUpdated { get { return true; } }
	}
}
