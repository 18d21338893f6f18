/*
 * Builds a request of a concrete AsyncRequest<,> type through its parameterless constructor. It
 * completes the request at once, either as succeeded with the given result or as failed with the
 * given description, before returning it.
 */
namespace GarraVel
{
    public static class AsyncRequestExtensions
    {
        public static AsyncRequestType CreateSucceedRequest<AsyncRequestType, ResultType>(ResultType result)
            where AsyncRequestType : AsyncRequest<AsyncRequestType, ResultType>, new()
        {
            var request = new AsyncRequestType();
            request.NotifySucceed(result);
            return request;
        }

        public static AsyncRequestType CreateFailedRequest<AsyncRequestType, ResultType>(string failDescription)
            where AsyncRequestType : AsyncRequest<AsyncRequestType, ResultType>, new()
        {
            var request = new AsyncRequestType();
            request.NotifyFailed(failDescription);
            return request;
        }
    }
}
