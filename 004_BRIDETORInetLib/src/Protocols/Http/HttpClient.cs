/*
 * Sends one HTTP GET or POST per Read call through HttpWebRequest and keeps the reply for the
 * caller. Read builds a request from the stored url, form, method, credentials, proxy and cookie
 * settings, sends it, turns known network and HTTP failures into an HttpClientResult, and stores
 * the body as text or as bytes. After a response is stored, the url becomes the address that
 * answered and the form and raw request data are emptied, so a series of Read calls walks from
 * page to page. The cookie container lives across those calls until ClearCookies replaces it.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using BRIDETOR.InetLib.Common;
using System.Net.Mime;

namespace BRIDETOR.InetLib.Protocols.Http
{
  public class HttpClient
  { // member variables
    /// <summary>
    /// Address of the next request; SaveResponse replaces it with the address that answered, so the
    /// following Read goes on from the last page reached.
    /// </summary>
    private Url     url;
    private HttpForm form;
    private HttpClientMethod method;
    // Http headers
    private ContentType        contentType;
    // authorization
    private HttpAuthorizationType authorizationType;
    private NetworkCredential     authorizationCredential;
    // proxy
    private HttpProxyType proxyType;
    private string        proxyServer;
    private int           proxyPort;
    private HttpProxyCredentials proxyCredentials;

    private bool acceptAllCertificates; // false - accept only NONE SslPolicyErrors, true - accept any SslPolicyError
    private bool useCookies;
    private CookieContainer cookieContainer;
    // Http request + response
    private HttpWebRequest request;
    /// <summary>
    /// Raw bytes sent after any form data in a POST body; SaveResponse sets it back to null once a
    /// response is stored.
    /// </summary>
    private byte[] requestData; // used for posting binary data

    private HttpResponseDataType responseDataType;
    private string responseData;
    /// <summary>
    /// Filled only when ResponseDataType is BinaryData; this field and responseData are both
    /// cleared at the start of each stored response.
    /// </summary>
    private byte[] responseBinaryData;

    #region constructor & destructor
    public HttpClient()
    {
      url                     = new Url();
      method                  = HttpClientMethod.hrmGet;
      contentType             = new ContentType("application/x-www-form-urlencoded");
      authorizationType       = HttpAuthorizationType.atNone;
      authorizationCredential = new NetworkCredential();
      proxyType               = HttpProxyType.hptDefaultProxyServer;
      proxyServer             = String.Empty;
      proxyPort               = 0;
      proxyCredentials        = HttpProxyCredentials.hpcUseDefault;
      acceptAllCertificates   = false;
      useCookies              = true;
      // Creates the first cookie container, so cookies set by one Read go back to the server on
      // the next one.
      ClearCookies();
      form                    = new HttpForm();
      requestData             = null;
      responseDataType        = HttpResponseDataType.TextData;
    }
    #endregion
    #region public properties
    public Url Url
    {
      get { return url; }
    }
    public HttpForm Form
    {
      get { return form; }
    }
    public HttpClientMethod Method
    {
      get { return method; }
      set { method = value; }
    }
    // Http headers
    public ContentType ContentType
    {
      get { return contentType; }
      set { contentType = value; }
    }
    // authorization
    public HttpAuthorizationType AuthorizationType
    {
      get { return authorizationType; }
      set { authorizationType = value; }
    }
    public NetworkCredential AuthorizationCredential
    {
      get { return authorizationCredential; }
    }
    // proxy
    public HttpProxyType ProxyType
    {
      get { return proxyType; }
      set { proxyType = value; }
    }
    public string ProxyServer
    {
      get { return proxyServer; }
      set
      {
        proxyServer = value;
        // A non-empty server switches the client to the explicit proxy, but an empty value leaves
        // ProxyType as it was.
        if (!String.IsNullOrEmpty(proxyServer))
          proxyType = HttpProxyType.hptExplicitProxyServer;
      }
    }
    public int ProxyPort
    {
      get { return proxyPort; }
      set { proxyPort = value; }
    }
    public HttpProxyCredentials ProxyCredentials
    {
      get { return proxyCredentials; }
      set { proxyCredentials = value; }
    }


    public bool AcceptAllCertificates
    {
      get { return acceptAllCertificates; }
      set { acceptAllCertificates = value; }
    }
    public bool UseCookies
    {
      get { return useCookies; }
      set { useCookies = value; }
    }
    public byte[] RequestData
    {
      get { return requestData; }
      set { requestData = value; }
    }
    public HttpResponseDataType ResponseDataType
    {
      get { return responseDataType; }
      set { responseDataType = value; }
    }
    public String ResponseData
    {
      get { return responseData; }
    }
    public byte[] ResponseBinaryData
    {
      get { return responseBinaryData; }
    }
    #endregion
    #region public methods
    #region public actions
    public HttpClientResult Read()
    {
      HttpClientResult httpClientResult = HttpClientResult.hcrOK;
      HttpWebResponse httpWebResponse;

      try
      {
        CreateRequest();
        httpWebResponse = SendRequest();
      }
      catch (WebException webExc)
      {
        // A WebException may still carry the server's reply, for example the page sent with a 404;
        // when its status is recognised below, that reply is saved like a normal one and Read
        // returns the mapped result, here hcrProtocolErrorNotFound.
        httpWebResponse = webExc.Response as HttpWebResponse;
        if (!AnalyzeWebException(webExc, ref httpClientResult))
        {
          // The error response is not saved, so it is closed here to release its connection.
          if (httpWebResponse != null)
            httpWebResponse.Close();
          throw new ApplicationException(
            String.Format("Unknown WebException with status {0}.", webExc.Status),
            webExc);
        }
      }

      // With no response, as after a name resolution failure, SaveResponse only clears the old
      // data and keeps url and form, so the same request can be sent again. Exceptions other than
      // WebException, such as the ApplicationException from SetProxy, pass out of Read unhandled.
      SaveResponse(httpWebResponse);

      return httpClientResult;
    }
    #endregion
    #endregion
    #region private methods
    #region private actions
    /// <summary>
    /// Builds the request in a fixed order: headers, credentials, proxy and cookies are all set
    /// before SetRequestData opens the request stream, because HttpWebRequest refuses header
    /// changes once the body stream has been taken.
    /// </summary>
    private void CreateRequest()
    {
      Uri requestUri = GetRequestUri();

      // A new request is created on every Read, since one HttpWebRequest serves a single response.
      request = (HttpWebRequest)WebRequest.Create(requestUri);
      switch (method)
      {
        case HttpClientMethod.hrmGet:
          request.Method = "GET";
          break;
        case HttpClientMethod.hrmPost:
          request.Method = "POST";
          // Only POST gets a content type header; for GET the form travels in the query built by
          // GetRequestUri.
          request.ContentType = contentType.ToString();
          break;
      }
      request.Accept = "*/*";
      request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:8.0.1) Gecko/20100101 Firefox/8.0.1";
      request.KeepAlive = true;
      request.AllowAutoRedirect = true;
      // Certificate validation is set on this request alone, so AcceptAllCertificates of one client
      // decides for its own requests and for no other request in the process.
      request.ServerCertificateValidationCallback =
      new RemoteCertificateValidationCallback(RemoteCertificateValidation);

      // credentials
      request.Credentials = null;
      // Credentials go on the request only for basic authorization; every other type sends none.
      if (authorizationType == HttpAuthorizationType.atBasic)
        request.Credentials = authorizationCredential;

      // proxy server
      SetProxy();

      // cookies
      if (useCookies)
        request.CookieContainer = cookieContainer;

      // data
      if (method == HttpClientMethod.hrmPost)
        SetRequestData();
    }

    private Uri GetRequestUri()
    {
      // Works on a copy so that the query added for a GET is not kept in the stored url; on a POST
      // the address is left unchanged and the form goes into the body instead.
      Url url = new Url(this.url.Uri);
      if (form.HasData && method == HttpClientMethod.hrmGet)
        url.Query.FromString(form.GetData());
      return url.Uri;
    }
    #region proxy
    private void SetProxy()
    {
      switch (proxyType)
      {
        case HttpProxyType.hptNone:
          request.Proxy = null;
          break;
        case HttpProxyType.hptDefaultProxyServer:
          request.Proxy = WebRequest.DefaultWebProxy;
          // Every proxy type except hptNone takes its credentials from GetProxyCredentials.
          request.Proxy.Credentials = GetProxyCredentials();
          break;
        case HttpProxyType.hptSystemProxyServer:
          request.Proxy = WebRequest.GetSystemWebProxy();
          request.Proxy.Credentials = GetProxyCredentials();
          break;
        case HttpProxyType.hptExplicitProxyServer:
          try
          {
            // An exception from WebProxy for an unusable server or port is rethrown as
            // ApplicationException naming both values.
            request.Proxy = new WebProxy(proxyServer, proxyPort);
          }
          catch (Exception e)
          {
            throw new ApplicationException(
              String.Format("Invalid explicit proxy [{0}:{1}].", proxyServer, proxyPort), e);
          }
          request.Proxy.Credentials = GetProxyCredentials();
          break;
      }
    }

    private ICredentials GetProxyCredentials()
    {
      // Only hpcUseDefault gives credentials, the default ones of the current user; every other
      // setting sends none.
      switch (proxyCredentials)
      {
        case HttpProxyCredentials.hpcNone:
          return null;
        case HttpProxyCredentials.hpcUseDefault:
          return CredentialCache.DefaultCredentials;
      }

      return null;
    }
    #endregion
    #region request data
    private void SetRequestData()
    {
      // With neither form data nor raw bytes, no request stream is opened and the POST goes out
      // without a body.
      if (!form.HasData && requestData == null)
        return;

      using (Stream requestStream = request.GetRequestStream())
        using (BinaryWriter bw = new BinaryWriter(requestStream))
        {
          // Form data is written first and the raw bytes follow in the same body, so setting both
          // sends the two joined together.
          SetFormPostData(bw);
          SetUserPostData(bw);
        }
    }

    private void SetFormPostData(BinaryWriter bw)
    {
      if (!form.HasData)
        return;

      String strData = form.GetData();
      // Form text is encoded with code page 1250 regardless of any charset named in ContentType.
      byte[] baData = Encoding.GetEncoding(1250).GetBytes(strData);
        
      bw.Write(baData);
    }

    private void SetUserPostData(BinaryWriter bw)
    {
      if (requestData == null)
        return;

      bw.Write(requestData);
    }
    #endregion
    #region send request
    private HttpWebResponse SendRequest()
    { // exceptions WebException & co are thrown
      // GetResponse throws WebException for HTTP error statuses as well as for network failures,
      // so all of these pass through the catch in Read.
      return (HttpWebResponse)request.GetResponse();
    }

    /// <summary>
    /// Returns true when the status maps to an HttpClientResult, after setting res; false leaves
    /// res untouched and makes Read throw. A refused connection, for example, gives
    /// hcrConnectFailure.
    /// </summary>
    private bool AnalyzeWebException(WebException webExc, ref HttpClientResult res)
    {
      switch (webExc.Status)
      {
        case WebExceptionStatus.NameResolutionFailure:
          res = HttpClientResult.hcrNameResolutionFailure;
          break;
        case WebExceptionStatus.ConnectFailure:
          res = HttpClientResult.hcrConnectFailure;
          break;
        case WebExceptionStatus.ReceiveFailure:
        case WebExceptionStatus.SendFailure:
        case WebExceptionStatus.PipelineFailure:
        case WebExceptionStatus.RequestCanceled:
        case WebExceptionStatus.ConnectionClosed:
        case WebExceptionStatus.KeepAliveFailure:
          res = HttpClientResult.hcrCommFailure;
          break;
        case WebExceptionStatus.TrustFailure:
        case WebExceptionStatus.SecureChannelFailure:
          res = HttpClientResult.hcrSSLFailure;
          break;
        case WebExceptionStatus.Timeout:
          res = HttpClientResult.hcrTimeout;
          break;
        case WebExceptionStatus.ServerProtocolViolation:
          res = HttpClientResult.hcrServerProtocolViolation;
          break;
        case WebExceptionStatus.ProtocolError:
          if (!AnalyzeWebExceptionProtocolError(webExc, ref res))
            return false;
          break;
        default:
          return false;
      }

      return true;
    }

    private bool AnalyzeWebExceptionProtocolError(WebException webExc, ref HttpClientResult res)
    {
      HttpWebResponse httpWebResponse = webExc.Response as HttpWebResponse;
      // A protocol error without an HTTP response cannot be classified, so it counts as unknown.
      if (httpWebResponse == null)
        return false;

      switch (httpWebResponse.StatusCode)
      {
        case HttpStatusCode.Unauthorized:
          res = HttpClientResult.hcrProtocolErrorUnauthorized;
          break;
        case HttpStatusCode.Forbidden:
          res = HttpClientResult.hcrProtocolErrorForbidden;
          break;
        case HttpStatusCode.NotFound:
          res = HttpClientResult.hcrProtocolErrorNotFound;
          break;
        case HttpStatusCode.MethodNotAllowed:
          res = HttpClientResult.hcrProtocolMethodNotAllowed;
          break;
        case HttpStatusCode.ProxyAuthenticationRequired:
          res = HttpClientResult.hcrProtocolProxyAuthenticationRequired;
          break;
        case HttpStatusCode.LengthRequired:
          res = HttpClientResult.hcrProtocolLengthRequired;
          break;
        case HttpStatusCode.InternalServerError:
          res = HttpClientResult.hcrProtocolErrorInternalServerError;
          break;
        case HttpStatusCode.BadGateway:
          res = HttpClientResult.hcrProtocolErrorBadGateway;
          break;
        case HttpStatusCode.ServiceUnavailable:
          res = HttpClientResult.hcrProtocolErrorServiceUnavailable;
          break;
        // Codes not listed, such as 400 Bad Request, are unknown and end in the
        // ApplicationException thrown by Read.
        default:
          return false;
      }

      return true;
    }
    #endregion
    #region save response
    private void SaveResponse(HttpWebResponse response)
    { // save response
      // Old data is cleared first, so a read that brings no response never shows the previous one.
      ClearResponseData();

      if (response == null)
        return;

      Stream responseStream = response.GetResponseStream();

      try
      {
        switch (responseDataType)
        {
          case HttpResponseDataType.TextData:
            Encoding respEnc = GetResponseEncoding(response);
            SaveTextResponse(responseStream, respEnc);
            break;
          case HttpResponseDataType.BinaryData:
            // The cast truncates ContentLength; a length of -1 (unknown, for example with chunked
            // responses) reads the stream to its end.
            SaveBinaryResponse(responseStream, (int)response.ContentLength);
            break;
        }
        // reset url & data - next request is depending on the new response
        url = new Url(response.ResponseUri);
        form.ClearAll();
        requestData = null;
      }
      finally
      {
        // Closing in finally releases the connection even when reading the body throws.
        responseStream.Close();
        response.Close();
      }
    }

    private void SaveTextResponse(Stream respStream, Encoding respEnc)
    {
      StreamReader streamReader = new StreamReader(respStream, respEnc);
      responseData = streamReader.ReadToEnd();
    }

    private Encoding GetResponseEncoding(HttpWebResponse response)
    {
      // Only a charset of "utf-8", in any letter case, selects UTF-8; a missing charset or any
      // other name, for example "iso-8859-1", is decoded with code page 1250.
      if (!String.Equals(response.CharacterSet, "utf-8", StringComparison.OrdinalIgnoreCase))
        return Encoding.GetEncoding(1250);

      return Encoding.UTF8;
    }

    private void SaveBinaryResponse(Stream respStream, int dataLength)
    {
      // An unknown length (-1) reads up to the end of the stream; a zero length skips reading, so
      // ResponseBinaryData stays null rather than becoming an empty array.
      if (dataLength < 0)
      {
        MemoryStream data = new MemoryStream();
        respStream.CopyTo(data);
        responseBinaryData = data.ToArray();
        return;
      }
      if (dataLength == 0)
        return;

      BinaryReader binaryReader = new BinaryReader(respStream);
      // ReadBytes returns fewer bytes than asked when the stream ends early, so the array can be
      // shorter than ContentLength.
      responseBinaryData = binaryReader.ReadBytes(dataLength);
    }

    private void ClearResponseData()
    {
      // ResponseData becomes an empty string, never null, after a binary read or a read with no
      // response.
      responseData = String.Empty;
      responseBinaryData = null;
    }
    #endregion
    #region secure connection certificates
    public void ClearCookies()
    {
      // I create new container object rather than setting it to null. Setting it
      // to null won't clear cookies, but will make cookieContainer local to connection,
      // and therefore destroying it
      cookieContainer = new CookieContainer();
    }

    /// <summary>
    /// Public because CreateRequest attaches it as the certificate callback of each request. It
    /// accepts every certificate when AcceptAllCertificates is set, and otherwise only one without
    /// policy errors, writing the errors to the console before it refuses.
    /// </summary>
    public bool RemoteCertificateValidation(
      Object             sender,
      X509Certificate    certificate,
      X509Chain          chain,
      SslPolicyErrors    sslPolicyErrors)
    {
        if (acceptAllCertificates) 
          return true;

        if (sslPolicyErrors == SslPolicyErrors.None)
            return true;
        Console.WriteLine("Certificate error: {0}", sslPolicyErrors);
        // Do not allow this client to communicate with unauthenticated servers.
        return false;
    }
    #endregion
    #endregion
    #endregion
  }

}
