using SAP.Data.OData.Metadata;
using System.Collections.Generic;
using System.Linq;

namespace SAP.Data.OData.Offline.Store
{
    /// <summary>
    /// A navigation link whose annotations are held as given; a null map means the link has no
    /// annotations.
    /// </summary>
    internal class ODataOfflineLink : ODataLink
    {
        protected IReadOnlyDictionary<IODataAnnotationName, string> annotations = null;

        internal ODataOfflineLink(string uri, IReadOnlyDictionary<IODataAnnotationName, string> annotations)
        {
            this.ResourcePath = uri;
            this.annotations = annotations;
        }

        /// <summary>
        /// Returns null rather than an empty list when there is no annotation map, so callers must
        /// check for null.
        /// </summary>
        public override IReadOnlyList<IODataAnnotationName> GetAnnotationNames()
        {
            return this.annotations == null ? null : this.annotations.Keys.ToList();
        }

        /// <summary>
        /// Gets an annotation with a specific name.
        /// </summary>
        /// <param name="annotationName">The name of the annotation.</param>
        /// <returns>The value of the annotation or null if the annotation is not defined.</returns>
        public override string GetAnnotation(IODataAnnotationName annotationName)
        {
            string result = null;
            if (this.annotations != null)
                this.annotations.TryGetValue(annotationName, out result);
            return result;
        }

        /// <summary>
        /// Gets an annotation with a specific name.
        /// </summary>
        /// <param name="oDataNamespace">The namespace of the OData vocabulary.</param>
        /// <param name="name">The name of the annotation.</param>
        /// <returns>The value of the annotation or null if the annotation is not defined.</returns>
        public override string GetAnnotation(string oDataNamespace, string name)
        {
            // The name comes first and the namespace second in the ODataAnnotationName
            // constructor, the reverse of this method's parameter order.
            return this.GetAnnotation(new ODataAnnotationName(name, oDataNamespace));
        }
    }
}
