// Replacement for the Unity build of the AWS SDK, runtime types (Amazon.Runtime): credentials, and the
// result and callback of the callback-style *Async calls.
using System;

namespace Amazon.Runtime
{
	// No request is signed here, so the keys are not kept.
	public class BasicAWSCredentials
	{
		public BasicAWSCredentials(string accessKey, string secretKey)
		{
		}
	}

	public class AmazonServiceResult<TRequest, TResponse>
	{
		public AmazonServiceResult(TRequest request, TResponse response, Exception exception)
		{
			Request = request;
			Response = response;
			Exception = exception;
		}

		public TRequest Request { get; private set; }

		// Null when the call failed; Exception says why.
		public TResponse Response { get; private set; }

		public Exception Exception { get; private set; }
	}

	public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);
}
