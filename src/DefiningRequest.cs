/*
 * Holds a name, a URL and a flag for whether streams are retrieved. The constructor sets each
 * value once, and the getter-only properties only read them back.
 */
using System;

namespace SAP.Data.OData.Offline.Store
{
    internal class DefiningRequest
    {
        private String name;
        private String url;
        /// <summary>
        /// Only exposed through RetrieveStreams; nothing in this class acts on it.
        /// </summary>
        private Boolean retrieveStreams;

        public DefiningRequest(String name, String url, Boolean retrieveStreams)
        {
            this.name = name;
            this.url = url;
            this.retrieveStreams = retrieveStreams;
        }

        public String Name 
        {
            get
            {
                return this.name;
            }
        }

        public String URL
        {
            get
            {
                return this.url;
            }
        }

        public Boolean RetrieveStreams
        {
            get
            {
                return this.retrieveStreams;
            }
        }
    };

}
