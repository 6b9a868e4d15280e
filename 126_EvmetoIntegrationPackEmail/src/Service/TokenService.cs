/*
 * Obtains an OAuth 2.0 access token for mail access from the tenant's Microsoft identity platform
 * token endpoint. Two public overloads build form parameters, one for the password grant with a
 * delegated IMAP scope and one for the client-credentials grant. Both pass their parameters to a
 * private GetToken, which posts the form, checks the status, deserialises the JSON reply into
 * TokenResponse and returns the access token. Transport failures, parse failures and error fields
 * surface as TokenServiceException. A non-success status surfaces as the HttpRequestException from
 * EnsureSuccessStatusCode.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace Evmeto.IntegrationPack.Email.Service
{
    /// <summary>
    /// Raised for transport errors, unreadable replies, a null token, or error fields in the reply.
    /// </summary>
    public class TokenServiceException: Exception
    {
        public TokenServiceException()
        {
        }

        public TokenServiceException(string message)
            : base(message)
        {
        }

        public TokenServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected TokenServiceException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    public class TokenService
    {
        /// <summary>
        /// Derived from Azure ad OAuth2 sample code at:
        ///
        /// https://docs.microsoft.com/en-us/exchange/client-developer/legacy-protocols/how-to-authenticate-an-imap-pop-smtp-application-by-using-oauth
        /// </summary>        
        public static string GetToken(string tenantId, string clientId, string userName, string password)
        {
            // Password grant: the user's credentials are sent directly, with offline_access and
            // the delegated IMAP scope.
            var parameters = new Dictionary<string, string>
            {
                {"client_id", clientId},
                {"scope", "openid offline_access https://outlook.office.com/IMAP.AccessAsUser.All"},
                {"username", userName},
                {"password", password},
                {"grant_type", "password"}
            };

            return GetToken(tenantId, parameters);
        }

        /// <summary>
        /// Derived from Azure ad OAuth2 sample code at:
        ///
        /// https://docs.microsoft.com/en-us/exchange/client-developer/legacy-protocols/how-to-authenticate-an-imap-pop-smtp-application-by-using-oauth
        /// </summary>        
        public static string GetToken(string tenantId, string clientId, string clientSecret)
        {
            // Client-credentials grant: the application authenticates with its own secret and the
            // .default scope.
            var parameters = new Dictionary<string, string>
            {
                {"client_id", clientId},
                {"scope", "https://outlook.office365.com/.default"},
                {"client_secret", clientSecret },
                {"grant_type", "client_credentials"}
            };

            return GetToken(tenantId, parameters);
        }

        private static string GetToken(string tenantId, Dictionary<string, string> parameters)
        {
            // A new HttpClient is created for each call and disposed when the token is returned or
            // an exception leaves.
            using (var httpClient = new HttpClient())
            {
                var url = "https://login.microsoftonline.com/" + tenantId + "/oauth2/v2.0/token";
                var response = PostHttpRequest(httpClient, url, parameters);
                // A non-success status throws HttpRequestException here, before the body is read.
                // The error-field check below therefore only sees bodies sent with a success
                // status.
                response.EnsureSuccessStatusCode();
                // .Result blocks until the body has been read as a string.
                var token = DeserializeToken(response.Content.ReadAsStringAsync().Result);

                // A null deserialisation result is reported separately from an error reply.
                if (token == null)
                {
                    throw new TokenServiceException("Failed to retrieve access token.");
                }

                // Either error field on its own is enough to fail, and both fields are joined into
                // the message.
                if (!string.IsNullOrEmpty(token.Error) || !string.IsNullOrEmpty(token.ErrorDescription)) {
                    throw new TokenServiceException("Failed to retrieve access token. " + token.Error + ". " + token.ErrorDescription + ".");
                }

                // Only the access token string is returned to callers.
                return token.AccessToken;
            }
        }

        static HttpResponseMessage PostHttpRequest(HttpClient httpClient, string url, Dictionary<string, string> parameters)
        {
            var content = new FormUrlEncodedContent(parameters);
            try {
                // .Result blocks, and task failures such as connection errors arrive wrapped in an
                // AggregateException.
                return httpClient.PostAsync(url, content).Result;
            }
            catch (AggregateException ex) {
                // Flattens every inner exception into one message made of its type name and its
                // text.
                var builder = new StringBuilder("PostHttpRequest failure.");
                foreach (var innerException in ex.InnerExceptions) {
                    builder.Append(" " + innerException.GetType().FullName + " - " + innerException.Message + "."); 
                }

                throw new TokenServiceException(builder.ToString());
            }
        }

        private static TokenResponse DeserializeToken(string responseContent) {
            try {
                // A body that is not valid JSON, or does not fit TokenResponse, lands in the catch
                // below.
                return JsonConvert.DeserializeObject<TokenResponse>(responseContent);
            }
            catch (Exception ex) {
                throw new TokenServiceException("DeserializeToken failure. " + ex.Message);
            }
        }
    }

    /// <summary>
    /// The token endpoint's JSON reply; the attributes map its snake_case field names onto these
    /// properties.
    /// </summary>
    public class TokenResponse {

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }
    }
}
