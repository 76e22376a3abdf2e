/*
 * Starts reading a media resource for a URL from the offline store as soon as it is constructed.
 * It runs store.ExecuteReadStreamResult on the thread pool and exposes that task as Response. Each
 * instance gets a fresh GUID string as its id, and Status reports the task's current status.
 */
using System;
using System.Threading.Tasks;

namespace SAP.Data.OData.Offline.Store
{
    internal class MediaDownloadExecution : SAP.Data.OData.Store.IODataMediaRequestExecution
    {
        private String uniqueId;
        private Uri url;
        private Task<IODataDownloadMediaResource> response;

        internal MediaDownloadExecution(Uri url, ODataOfflineStore store) 
        {
            this.url = url;
            this.uniqueId = Guid.NewGuid().ToString();

            // Task.Run begins the read immediately, so the task may already be complete when
            // Response is first read; an exception from the store surfaces when the task is
            // awaited.
            this.response = Task.Run(() =>
            {
                return store.ExecuteReadStreamResult(url);
            });
        }


        public void CancelExecution()
        {
             
        }

        public Uri Url 
        {
            get
            {
                return this.url;
            }
        }

        public Task<IODataDownloadMediaResource> Response
        {
            get
            {
                return this.response;
            }
        }

        public String UniqueId
        {
            get
            {
                return this.uniqueId;
            }
        }

        public System.Threading.Tasks.TaskStatus Status
        {
            get
            {
                return this.Response.Status;
            }
        }
    }
}
