// Stand-in for the GameSparks SDK's typed requests and responses: a request is a GSRequestData that Send hands to GS;
// the answer comes back through the callback (on the platform's next Update), as the request's typed response.
using System;

namespace GameSparks.Core
{
	public abstract class GSTypedRequest<TRequest, TResponse>
		where TRequest : GSTypedRequest<TRequest, TResponse>
		where TResponse : GSTypedResponse
	{
		protected readonly GSRequestData request = new GSRequestData();

		protected GSTypedRequest(string requestType)
		{
			request.AddString("@class", "." + requestType);
		}

		protected abstract GSTypedResponse BuildResponse(GSObject response);

		// The stand-in server answers by the next frame, so there is no time to wait and no queue to keep a request in.
		public TRequest SetMaxResponseTimeInSeconds(int seconds) { return (TRequest)this; }

		public TRequest SetMaxQueueTimeInSeconds(int seconds) { return (TRequest)this; }

		public TRequest SetDurable(bool durable) { return (TRequest)this; }

		public TRequest SetScriptData(GSRequestData scriptData)
		{
			request.AddObject("scriptData", scriptData);
			return (TRequest)this;
		}

		public void Send(Action<TResponse> callback)
		{
			GS.Send(request, response =>
			{
				if (callback != null)
					callback((TResponse)BuildResponse(response));
			});
		}
	}

	public class GSTypedResponse
	{
		protected readonly GSData response;

		public GSTypedResponse(GSData response)
		{
			this.response = response;
		}

		public bool HasErrors { get { return response.ContainsKey("error"); } }

		public GSData Errors { get { return response.GetGSData("error"); } }
	}
}
