using System.Threading.Tasks;

namespace Evrerel.Core.Common.Http
{
    /// <summary>
    /// HTTP client that posts JSON and returns the response body as text
    /// </summary>
    public interface IAuthClient
    {
        /// <summary>
        /// Posts data as JSON and returns the response body.
        /// </summary>
        /// <typeparam name="T">type of the body</typeparam>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        Task<string> HttpPostAsync<T>(string url, T data);

        /// <summary>
        /// Posts data as JSON with the bearer token of AuthSetting and returns the response body.
        /// </summary>
        /// <typeparam name="T">type of the body</typeparam>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        Task<string> HttpAuthPostAsync<T>(string url, T data);
    }
}
