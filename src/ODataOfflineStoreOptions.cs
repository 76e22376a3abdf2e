/*
 * Holds the settings used to open an offline OData store: where and how the local store is kept,
 * how the server is reached, extra headers and cookies, and the defining requests. Each settable
 * property stores its value first and then raises a change notification carrying the property's
 * own name, so observers read the new value when notified. Defining requests are collected through
 * AddDefiningRequest and read back inside the assembly through GetDefiningRequests.
 */
using System;
using System.Collections.Generic;
using SAP.Net.Http;
using lodatawinrt;

namespace SAP.Data.OData.Offline.Store
{
	public class ODataOfflineStoreOptions : SAP.PropertyChangedNotifier, IDisposable
	{
		SAP.Net.Http.HttpClient conversationManager = null;
		string serviceRoot = null;
		/// <summary>
		/// Nothing in this class writes to this map; callers fill it through the obsolete
		/// DefiningRequests getter. GetDefiningRequests returns the separate newDefiningRequests
		/// map, so entries put here are not part of what it returns.
		/// </summary>
		Dictionary<string, string> definingRequests = new Dictionary<string, string>();
		/// <summary>
		/// Keyed by defining-request name. AddDefiningRequest writes to it, and GetDefiningRequests
		/// hands out this same instance rather than a copy.
		/// </summary>
		Dictionary<string, DefiningRequest> newDefiningRequests = new Dictionary<string, DefiningRequest>();
		string storeName = null;
		string storePath = null;
		string storeEncryptionKey = null;
		string host = null;
		int port = -1;
		string urlSuffix = null;
		string extraStreamParms = null;
		Dictionary<string, string> customHeaders = new Dictionary<string, string>();
		Dictionary<string, string> customCookies = new Dictionary<string, string>();
		bool enableHttps = false;
		bool enableRepeatableRequests = true;
		int pageSize = -1;

		public ODataOfflineStoreOptions()
		{
		}

		public string StoreName {
			get { return  storeName; }
			set { storeName = value; NotifyPropertyChanged("StoreName"); }
		}

		public string StorePath {
			get { return storePath; }
			set { storePath = value; NotifyPropertyChanged("StorePath"); }
		}

		public HttpClient ConversationManager {
			get { return conversationManager; }
			set { conversationManager = value; NotifyPropertyChanged("ConversationManager"); }
		}
		public string ServiceRoot {
			get { return serviceRoot; }
			set { serviceRoot = value; NotifyPropertyChanged("ServiceRoot"); }
		}

		[Obsolete("use AddDefiningRequest instead")]
		public Dictionary<string, string> DefiningRequests {
			get { return  definingRequests; }
		}
		/// <summary>
		/// Throws INVALID_DEFINING_REQUEST for a null or empty name or URL, with the literal text
		/// "null" standing in for a null argument in the message. Dictionary.Add is used, so a
		/// second call with a name already present throws ArgumentException instead of replacing
		/// the entry.
		/// </summary>
		public void AddDefiningRequest(string name, string url, bool retrieveStreams)
		{
			if (name == null || name.Length == 0 || url == null || url.Length == 0) {
				throw ODataOfflineException.CreateWithCode(MessageCodeEnum.INVALID_DEFINING_REQUEST, new object[] {
					(name == null) ? "null" : name,
					(url == null) ? "null" : url
				});
			}
			newDefiningRequests.Add(name, new DefiningRequest(name, url, retrieveStreams));
		}

		internal Dictionary<string, DefiningRequest> GetDefiningRequests()
		{
			return newDefiningRequests;
		}

		/// <summary>
		/// Getter-only: callers change the returned dictionary in place, and such changes raise no
		/// change notification. The same holds for CustomCookies.
		/// </summary>
		public Dictionary<string, string> CustomHeaders {
			get {return  customHeaders; }
		}

		public Dictionary<string, string> CustomCookies {
			get { return  customCookies; }
		}

		public string StoreEncryptionKey {
			get { return storeEncryptionKey; }
			set { storeEncryptionKey = value; NotifyPropertyChanged("StoreEncryptionKey"); }
		}

		public string Host {
			get {return host; }
			set { host = value; NotifyPropertyChanged("Host"); }
		}
		public int Port {
			get { return port; }
			set { port = value; NotifyPropertyChanged("Port"); }
		}

		public string URLSuffix {
			get { return urlSuffix; }
			set { urlSuffix = value; NotifyPropertyChanged("URLSuffix"); }
		}
		public string ExtraStreamParms {
			get { return extraStreamParms; }
			set { extraStreamParms = value; NotifyPropertyChanged("ExtraStreamParms"); }
		}

		public bool EnableHttps {
			get { return enableHttps; }
			set { enableHttps = value; NotifyPropertyChanged("EnableHttps"); }
		}

		public bool EnableRepeatableRequests {
			get { return enableRepeatableRequests; }
			set { enableRepeatableRequests = value; NotifyPropertyChanged("EnableRepeatableRequests"); }
		}

		public int PageSize {
			get { return pageSize; }
			set { pageSize = value; NotifyPropertyChanged("PageSize"); }
		}

		/// <summary>
		/// Runs Dispose(true) and then tells the garbage collector to skip the finalizer, which
		/// would otherwise call Dispose(false) later.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~ODataOfflineStoreOptions()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing) {
			}
		}
	}
}
