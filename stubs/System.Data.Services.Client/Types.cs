// Stand-in for System.Data.Services.Client (the OData client): the small option, event-argument,
// response and exception types that the cloud client code uses.
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace System.Data.Services.Client
{
    /// <summary>How values read from the service merge into entities the context already tracks.</summary>
    public enum MergeOption
    {
        AppendOnly,
        OverwriteChanges,
        PreserveChanges,
        NoTracking
    }

    /// <summary>How SaveChanges sends the pending changes.</summary>
    [Flags]
    public enum SaveChangesOptions
    {
        None = 0,
        Batch = 1
    }

    /// <summary>Raised before each request; handlers add request headers.</summary>
    public class SendingRequestEventArgs : EventArgs
    {
        internal SendingRequestEventArgs(WebRequest request, WebHeaderCollection requestHeaders)
        {
            Request = request;
            RequestHeaders = requestHeaders;
        }

        public WebRequest Request { get; private set; }

        public WebHeaderCollection RequestHeaders { get; private set; }
    }

    /// <summary>The result of one operation sent by SaveChanges.</summary>
    public class OperationResponse
    {
        internal OperationResponse(int statusCode, Exception error)
        {
            StatusCode = statusCode;
            Error = error;
        }

        public int StatusCode { get; private set; }

        public Exception Error { get; private set; }
    }

    /// <summary>The responses of one SaveChanges call, one per operation.</summary>
    public class DataServiceResponse : IEnumerable<OperationResponse>
    {
        private readonly List<OperationResponse> _responses;

        internal DataServiceResponse(List<OperationResponse> responses)
        {
            _responses = responses;
        }

        public IEnumerator<OperationResponse> GetEnumerator()
        {
            return _responses.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>An error answered by the service for one request or operation.</summary>
    public class DataServiceClientException : InvalidOperationException
    {
        public DataServiceClientException(string message, int statusCode) : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; private set; }
    }

    /// <summary>Thrown by SaveChanges when an operation failed; carries every operation's response.</summary>
    public class DataServiceRequestException : InvalidOperationException
    {
        public DataServiceRequestException(string message, Exception innerException, DataServiceResponse response)
            : base(message, innerException)
        {
            Response = response;
        }

        public DataServiceResponse Response { get; private set; }
    }

    /// <summary>Thrown when a query fails.</summary>
    public class DataServiceQueryException : InvalidOperationException
    {
        public DataServiceQueryException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>The link to the next page of a paged query result.</summary>
    public abstract class DataServiceQueryContinuation
    {
        internal DataServiceQueryContinuation(Uri nextLinkUri)
        {
            NextLinkUri = nextLinkUri;
        }

        public Uri NextLinkUri { get; private set; }
    }

    public sealed class DataServiceQueryContinuation<T> : DataServiceQueryContinuation
    {
        internal DataServiceQueryContinuation(Uri nextLinkUri) : base(nextLinkUri)
        {
        }
    }
}
