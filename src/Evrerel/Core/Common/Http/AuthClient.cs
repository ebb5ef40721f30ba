using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;

namespace Evrerel.Core.Common.Http
{
    /// <summary>
    /// Typed HttpClient behind IAuthClient; a status that isn't success throws HttpRequestException.
    /// </summary>
    public class AuthClient : IAuthClient
    {
        private readonly HttpClient _httpClient;
        private readonly AuthSetting _authSetting;

        public AuthClient(HttpClient httpClient, IOptions<AuthSetting> authSetting)
        {
            _httpClient = httpClient;
            _authSetting = authSetting.Value;
        }

        public Task<string> HttpPostAsync<T>(string url, T data)
        {
            return PostAsync(url, data, null);
        }

        public Task<string> HttpAuthPostAsync<T>(string url, T data)
        {
            return PostAsync(url, data, new AuthenticationHeaderValue("Bearer", _authSetting.Token));
        }

        /// <summary>
        /// Serialises data by its runtime type and returns the body of a successful response.
        /// </summary>
        private async Task<string> PostAsync(string url, object data, AuthenticationHeaderValue authorization)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Content = new StringContent(JsonSerializer.Serialize(data), Encoding.UTF8, "application/json");
                request.Headers.Authorization = authorization;
                using (var response = await _httpClient.SendAsync(request))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            }
        }
    }

    /// <summary>
    /// Bound through IOptions; Token is sent as the bearer token of HttpAuthPostAsync.
    /// </summary>
    public class AuthSetting
    {
        public string Token { get; set; }
    }
}
