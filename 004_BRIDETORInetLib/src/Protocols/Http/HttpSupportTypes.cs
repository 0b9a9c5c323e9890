/*
 * Option and result enums for the HTTP client: authorization, request method, proxy credentials
 * and type, outcome codes, and whether response data is text or binary.
 */
namespace BRIDETOR.InetLib.Protocols.Http
{
	public enum HttpAuthorizationType { atNone, atBasic, atForms, atIntegrated }

	public enum HttpClientMethod { hrmGet, hrmPost }

	public enum HttpProxyCredentials { hpcNone, hpcUseDefault }

	/// <summary>
	/// hcrOK is the first member, so it is also the default value of any field of this type that
	/// was never assigned.
	/// </summary>
	public enum HttpClientResult
	{
		hcrOK,
		hcrNameResolutionFailure, hcrConnectFailure, hcrCommFailure, hcrSSLFailure,
		hcrTimeout,	
		hcrServerProtocolViolation,
		hcrProtocolErrorUnauthorized, hcrProtocolErrorForbidden, 
		hcrProtocolErrorNotFound,
		hcrProtocolMethodNotAllowed, 		
		hcrProtocolProxyAuthenticationRequired,	
		hcrProtocolLengthRequired,
		hcrProtocolErrorInternalServerError, hcrProtocolErrorBadGateway,
		hcrProtocolErrorServiceUnavailable
	}

	public enum HttpProxyType { hptNone, hptDefaultProxyServer, hptSystemProxyServer, hptExplicitProxyServer }

	public enum HttpResponseDataType { TextData, BinaryData } 
}
