/*
 * Translates between the shim OData request and response types and the lodatawinrt request and
 * response objects. Each outgoing request is written into a RequestSingle supplied by the caller:
 * read, entity, link and media requests each get a resource path and an HTTP method from
 * ConvertModeToMethod, then their payload. Incoming responses become an ODataResponseSingle by
 * switching on the response type, converting payloads through ShimConverter, and passing the
 * status code, custom tag, location and ETag to CreateResponseWithCode. ConvertResponse throws for
 * stream responses, so those must go through ConvertStreamResponse, which wraps them as a
 * downloadable media resource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using lodatawinrt;
using SAP.Data.OData.Metadata;
using SAP.Data.OData.Store;

namespace SAP.Data.OData.Offline.Store
{
	internal class RequestConverter
	{
		/// <summary>
		/// Each header is stored as a one-element list under an "http." key. For example, code 201
		/// with location "X" and no etag gives two entries: "http.code" → ["201"] and
		/// "http.location" → ["X"]. A null location or etag adds no key at all.
		/// </summary>
		internal static ODataResponseSingle CreateResponseWithCode(int code, IODataPayload payload, ODataType payloadType, string customTag, string location = null, string etag = null)
		{
			ODataResponseSingle response;
			Dictionary<string, IEnumerable<string>> odataheaders = new Dictionary<string, IEnumerable<string>>();
			List<string> headerList = new List<string>();

			headerList.Add(code.ToString());
			odataheaders.Add("http.code", headerList);
		
			if (location != null) {
				// A new list is needed for each header; reusing the previous one would add the
				// value to the code header's list as well.
				headerList = new List<string>();
				headerList.Add(location);
				odataheaders.Add("http.location", headerList);
			}

			if (etag != null) {
				headerList = new List<string>();
				headerList.Add(etag);
				odataheaders.Add("http.etag", headerList);
			}
				
			response = new ODataResponseSingle(payload, payloadType, odataheaders);
			response.CustomTag = customTag;

			return response;		
		}

		public static void ConvertReadRequest(IODataRequestParametersSingle srcRequest, RequestSingle tgtRequest)
		{
			// Reads always map to GET, whatever the request's mode. The custom tag is copied only
			// when set, so null never overwrites the target's tag.
			tgtRequest.Init(srcRequest.ResourcePath, Method.GET);
			if (srcRequest.CustomTag != null) {
				tgtRequest.CustomTag = srcRequest.CustomTag;
			}
		}

		/// <summary>
		/// Patch and Merge both map to PATCH. Any mode not listed yields Method.NONE instead of
		/// throwing.
		/// </summary>
		public static Method ConvertModeToMethod(RequestMode mode)
		{
			switch (mode) {
				case RequestMode.Create:
					return Method.POST;
				case RequestMode.Patch:
				case RequestMode.Merge:
					return Method.PATCH;
				case RequestMode.Update:
					return Method.PUT;
				case RequestMode.Delete:
					return Method.DELETE;
				case RequestMode.Read:
					return Method.GET;
				default:
					return Method.NONE;
			}
		}

		public static void ConvertModifyEntityRequest(IODataRequestParametersSingle srcRequest, lodatawinrt.RequestSingle tgtRequest, lodatawinrt.Store store)
		{
			// The cast throws InvalidCastException if the payload is not an ODataEntity.
			ODataEntity srcEntity = (ODataEntity)srcRequest.Payload;
			lodatawinrt.ModifiedEntityTypeInstance tgtInstance;
			lodatawinrt.EntityType type;
			Method method = Method.POST;
			lodatawinrt.Error err = new lodatawinrt.Error();

			// The entity's type name must match an entity type known to the store; otherwise the
			// lodatawinrt error is turned into an ODataOfflineException before anything is written
			// to the target request.
			type = store.GetEntityTypeByName(srcEntity.TypeName, err);
			if (!err.IsOK()) {
				throw ODataOfflineException.CreateWithError(err);
			}
			method = ConvertModeToMethod(srcRequest.Mode);

			// The instance is built with the target request's allocator, and ShimConverter uses
			// the same allocator to fill it.
			tgtInstance = new lodatawinrt.ModifiedEntityTypeInstance(type, tgtRequest.GetAllocator());
			ShimConverter.ConvertToLODataEntity(srcEntity, tgtInstance, tgtRequest.GetAllocator());

			string resource = srcRequest.ResourcePath;
			tgtRequest.Init(resource, method);
			tgtRequest.SetPayload(tgtInstance);
		}

		public static void ConvertModifyRelationshipRequest(IODataRequestParametersSingle srcRequest, lodatawinrt.RequestSingle tgtRequest)
		{
			ODataLink srcLink = (ODataLink)srcRequest.Payload;
			Method method = Method.POST;
			string resource;

			method = ConvertModeToMethod(srcRequest.Mode);
			// Create, Merge and Update need a link target and throw INVALID_LINK_ADDRESS when it
			// is null. Delete, and Patch through the default branch, pass without this check.
			switch(srcRequest.Mode) {
				case RequestMode.Create:
				case RequestMode.Merge:
				case RequestMode.Update:
					if (srcLink.ResourcePath == null) {
						throw ODataOfflineException.CreateWithCode(MessageCodeEnum.INVALID_LINK_ADDRESS, new object[] { "null" });
					}
					break;
				case RequestMode.Delete:
					break;
				default:
					break;
			}

			resource = srcRequest.ResourcePath;
			tgtRequest.Init(resource, method);
			// The link's target path becomes the request payload, and it may be null for modes
			// that skip the check above.
			tgtRequest.SetPayload(srcLink.ResourcePath);
		}

		public static void ConvertModifyMediaStream(IODataRequestParametersSingle srcRequest, lodatawinrt.RequestSingle tgtRequest, lodatawinrt.Store store)
		{
			IODataUploadMediaResource srcStream = (IODataUploadMediaResource)srcRequest.Payload;
			Method method = Method.POST;
			string resource;
			lodatawinrt.Error err = new lodatawinrt.Error();
			lodatawinrt.StreamWriter tgtStream = null;
			Stream inStream = null;
			int bufSize = 1024;
			byte[] buf = new byte[bufSize];
			int byteCount = 0;

			method = ConvertModeToMethod(srcRequest.Mode);
			// Create, Merge and Update need both an input stream and a content type. Delete skips
			// the check, and Patch falls into the default branch without it.
			switch(srcRequest.Mode) {
				case RequestMode.Create:
				case RequestMode.Merge:
				case RequestMode.Update:
					if (srcStream.InputStream == null) {
						throw ODataOfflineException.CreateWithCode(MessageCodeEnum.NO_INPUTSTREAM_IN_MEDIA_RESOURCE, new object[] { });
					}
					if (srcStream.ContentType == null) {
						throw ODataOfflineException.CreateWithCode(MessageCodeEnum.NO_CONTENT_TYPE_IN_MEDIA_RESOURCE, new object[] { });
					}
					break;
				case RequestMode.Delete:
					break;
				default:
					break;
			}

			resource = srcRequest.ResourcePath;
			tgtRequest.Init(resource, method);
			// The content-type header is set for every mode, including Delete.
			tgtRequest.SetHeader(HeaderName.CONTENT_TYPE, srcStream.ContentType, null);
			// Only non-delete requests get a body. The input is copied through a 1024-byte buffer
			// until Read returns 0, and each chunk writes only byteCount bytes. For example, a
			// 2500-byte stream goes out as chunks of 1024, 1024 and 452 bytes.
			if (srcRequest.Mode != RequestMode.Delete) {
				tgtStream = store.CreateStreamWriter(tgtRequest, err);
				if (!err.IsOK()) {
					throw ODataOfflineException.CreateWithError(err);
				}
				inStream = srcStream.InputStream;
				while (true) {
					byteCount = inStream.Read(buf, 0, bufSize);
					if (byteCount > 0) {
						tgtStream.WriteNextChunk(buf, byteCount);
					} else {
						break;
					}
				}
			}
		}					

		public static IODataResponseSingle ConvertResponse(lodatawinrt.Response srcResponse, IODataMetadata metadata, string serviceRoot)
		{
			lodatawinrt.EntityContainer entityContainer = null;
			string customTag = null;
			string location = null;
			string etag = null;
			IODataPayload payload = null;
			ODataType payloadType = ODataType.None;

			if (srcResponse.CustomTag != null) {
				customTag = srcResponse.CustomTag;
			}

			// Each header stays null when absent, which in turn leaves it out of the headers built
			// by CreateResponseWithCode.
			if (srcResponse.GetHeader(HeaderName.ETAG) != null) {
				etag = srcResponse.GetHeader(HeaderName.ETAG);
			}
			if (srcResponse.GetHeader(HeaderName.LOCATION) != null) {
				location = srcResponse.GetHeader(HeaderName.LOCATION);
			}

			entityContainer = srcResponse.GetEdm().DefaultEntityContainer;

			switch (srcResponse.GetResponseType()) {
				case ResponseType.EntitySet:
					lodatawinrt.EntitySetResult entitySetResult = srcResponse.GetEntitySetResult();
					ODataEntitySet entitySet = null;
					ODataEntity entity = null;
					ulong inlineCount = 0;

					if (entitySetResult.HasInlinecount) {
						inlineCount = entitySetResult.Inlinecount;
					}

					// An empty next link is turned into null. The inline count stays 0 when the
					// result has none, and the checked cast throws OverflowException for a count
					// above int.MaxValue.
					entitySet = new ODataEntitySet(entitySetResult.GetEntitySet().Name, (entitySetResult.NextLink == string.Empty) ? null : entitySetResult.NextLink, checked((int)inlineCount));

					foreach (lodatawinrt.EntityTypeInstance eti in entitySetResult.EntityTypeInstances) {
						entity = ShimConverter.ConvertToShimEntity(eti, 
							entityContainer, entitySetResult.GetEntityType(), 
							entitySetResult.GetEntitySet(), serviceRoot);
						entitySet.Add(entity);
					}

					payload = entitySet;
					payloadType = ODataType.EntitySet;
					break;
				case ResponseType.EntityType:
					lodatawinrt.EntityTypeResult entityTypeResult = srcResponse.GetEntityTypeResult();
					lodatawinrt.EntityTypeInstance entityInstance = entityTypeResult.GetEntityTypeInstance();
					// When the result holds no instance, the payload stays null and the type stays
					// None, while the status code is still returned.
					if (entityInstance != null) {
						payloadType = ODataType.Entity;
						payload = ShimConverter.ConvertToShimEntity(entityInstance, 
							entityContainer, entityTypeResult.GetEntityType(), 
							entityTypeResult.GetEntitySet(), serviceRoot);
					}
					break;
				case ResponseType.SimpleValue:
				case ResponseType.SimpleTypeProperty:
					lodatawinrt.PropertyResult propertyResult = srcResponse.GetPropertyResult();
					payloadType = ODataType.ComplexProperty;
					payload = ShimConverter.ConvertToShimSimpleProperty(propertyResult.GetProperty(), propertyResult.GetValue());
					break;
				case ResponseType.ComplexTypeProperty:
					lodatawinrt.ComplexTypeResult complexTypeResult = srcResponse.GetComplexTypeResult();
					payloadType = ODataType.ComplexProperty;
					payload = ShimConverter.ConvertToShimComplexProperty(complexTypeResult.GetComplexTypeProperty(), complexTypeResult.GetComplexTypeInstance());
					break;
				case ResponseType.ValueResult:
					lodatawinrt.Value valueResult = srcResponse.GetValue();
					string valueString = ShimConverter.ConvertToShimRawValue(valueResult);
					payloadType = ODataType.Value;
					payload = new ODataRawValue(valueString);
					break;
				case ResponseType.Count:
					// The count is returned as a raw value holding its decimal text, e.g. 42
					// becomes "42".
					ulong count = srcResponse.Count;
					payloadType = ODataType.Value;
					payload = new ODataRawValue(count.ToString());
					break;
				case ResponseType.LinkProperty:
					lodatawinrt.Link link = srcResponse.LinkProperty;
					if (link != null) {
						payloadType = ODataType.LinkProperty;
						payload = ShimConverter.ConvertToShimLink(link);
					}
					break;
				case ResponseType.LinksResult:
					lodatawinrt.LinksResult linksResult = srcResponse.GetLinksResult();
					IReadOnlyList<lodatawinrt.Link> wlinks = linksResult.Links;
					List<ODataLink> links = new List<ODataLink>(wlinks.Count);
					foreach (lodatawinrt.Link wlink in wlinks) {
						// Null entries in the link list are dropped, so the resulting list can be
						// shorter than the source.
						if (wlink != null) {
							links.Add(ShimConverter.ConvertToShimLink(wlink));
						}
					}

					ODataLinkList linkList = new ODataLinkList(links);

					payloadType = ODataType.LinkList;
					payload = linkList;
					break;
				case ResponseType.MetaDataResult:
				case ResponseType.ServiceDocument:
					// Metadata and service-document responses are not converted; the metadata
					// object passed in by the caller is returned as the payload.
					payloadType = ODataType.Metadata;
					payload = metadata;
					break;
				case ResponseType.Error:
					lodatawinrt.Error error = srcResponse.GetError();
					payloadType = ODataType.Error;
					// The numeric error code is turned into a string for ODataError, together with
					// the reason text.
					payload = new ODataError(error.GetCode().ToString(), error.GetReason());
					break;
				case ResponseType.Stream:
					throw ODataOfflineException.CreateWithCode(MessageCodeEnum.WRONG_METHOD_FOR_STREAM_READ, new object[] { });
				case ResponseType.None:
					payloadType = ODataType.None;
					payload = null;
					break;
				default:
					break;					
			}

			// Any response type not handled above falls through with a null payload and type None
			// but keeps its status code and headers.
			return CreateResponseWithCode(srcResponse.StatusCode, payload, payloadType, customTag, location, etag);
		}

		public static IODataDownloadMediaResource ConvertStreamResponse(lodatawinrt.Response srcResponse)
		{
			string contentType = null;
			long contentLength = -1L;
			IODataDownloadMediaResource tgtDownload = null;
			
			ResponseType type = srcResponse.GetResponseType();
			// Only stream responses are accepted here, the reverse of ConvertResponse.
			if (type != ResponseType.Stream) {
				throw ODataOfflineException.CreateWithCode(MessageCodeEnum.WRONG_METHOD_FOR_STREAM_READ, new object[] {});
			}

			if (srcResponse.GetHeader(HeaderName.CONTENT_TYPE) != null) {
				contentType = srcResponse.GetHeader(HeaderName.CONTENT_TYPE);
			}
			if (srcResponse.GetHeader(HeaderName.CONTENT_LENGTH) != null) {
				// The content length stays -1 when the header is missing. long.Parse throws
				// FormatException if the header is not a whole number.
				contentLength = long.Parse(srcResponse.GetHeader(HeaderName.CONTENT_LENGTH));
			}
			// The MediaStream is given both the stream result and the response it came from.
			MediaStream ms = new MediaStream(srcResponse.GetStreamResult(), srcResponse);
			tgtDownload = new ODataDownloadMediaResource(ms, contentType, contentLength);
			return tgtDownload;
		}
	}
}
