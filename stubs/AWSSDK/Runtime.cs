// Stand-in for the AWS SDK for Unity runtime types (Amazon.Runtime): credentials, async options and service results.
using System;

namespace Amazon.Runtime
{
    /// <summary>
    /// Empty in this stub. The SDK's class declares an abstract GetCredentials that every subclass
    /// must supply.
    /// </summary>
    public abstract class AWSCredentials
    {
    }

    public class AmazonWebServiceRequest
    {
    }

    public class AmazonWebServiceResponse
    {
    }

    public class AsyncOptions
    {
        public AsyncOptions()
        {
            ExecuteCallbackOnMainThread = true;
        }

        public bool ExecuteCallbackOnMainThread { get; set; }
        public object State { get; set; }
    }

    public class AmazonServiceResult<TRequest, TResponse>
        where TRequest : AmazonWebServiceRequest
        where TResponse : AmazonWebServiceResponse
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception, object state)
        {
            Request = request;
            Response = response;
            Exception = exception;
            this.state = state;
        }

        public TRequest Request { get; private set; }
        public TResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        public object state { get; private set; }
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject)
        where TRequest : AmazonWebServiceRequest
        where TResponse : AmazonWebServiceResponse;
}
