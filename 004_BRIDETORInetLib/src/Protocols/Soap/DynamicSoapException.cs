/*
 * Exception for a failed SOAP call, in one of three categories: an HTTP-level result, a
 * client-side error, or a server fault read from the response. Each constructor sets the category
 * and only its matching detail field, and the other fields keep their defaults. Callers should
 * therefore check ErrorCategory before reading HttpResult, ClientError or ServerError.
 */
using System;

using BRIDETOR.InetLib.Protocols.Http;

namespace BRIDETOR.InetLib.Protocols.Soap
{
    public class DynamicSoapException : ApplicationException
    //------------------------------------------
    {
        public enum SoapErrorCategory
        {
            SoapHttpError,
            SoapClientError,
            SoapServerError
        }

        public enum SoapClientError
        {
            sceExpectingResultButVoidReturned
        }

        //-------------
        private SoapErrorCategory errorCategory;
        private HttpClientResult httpResult;
        private SoapClientError clientError;
        private SoapFault serverError;

        /// <summary>
        /// The message names the result, for example "SOAP HTTP Error:
        /// [hcrProtocolErrorInternalServerError]".
        /// </summary>
        public DynamicSoapException(HttpClientResult hcr) : 
            base(string.Format("SOAP HTTP Error: [{0}]", hcr.ToString()))
        {
            errorCategory = SoapErrorCategory.SoapHttpError;
            httpResult = hcr;
        }

        public DynamicSoapException(SoapClientError sce) : 
            base(string.Format("SOAP Client Error: [{0}]", sce.ToString()))
        {
            errorCategory = SoapErrorCategory.SoapClientError;
            clientError = sce;
        }

        /// <summary>
        /// The message embeds SoapFault.ToString, giving text such as "SOAP Server Error: [Code:
        /// sfReceiver Reason: ...]".
        /// </summary>
        public DynamicSoapException(SoapFault sf) :
            base(string.Format("SOAP Server Error: [{0}]", sf.ToString()))
        {
            errorCategory = SoapErrorCategory.SoapServerError;
            serverError = sf;
        }

        public SoapErrorCategory ErrorCategory { get { return errorCategory; } }
        public HttpClientResult HttpResult     { get { return httpResult; } }
        public SoapClientError  ClientError    { get { return clientError; } }
        public SoapFault        ServerError    { get { return serverError; } }
    }
}
