/*
 * Carries login form data. The JsonProperty names produce the lowercase username, password and
 * saveCredentials keys when serialized with Json.NET.
 */
using Newtonsoft.Json;

namespace Seltezo.DataFunction.Providers.Knime
{
    public class LoginDataModel
    {
        [JsonProperty("username")]
        public string Username
        {
            get; set;
        }
        [JsonProperty("password")]
        public string Password
        {
            get; set;
        }
        [JsonProperty("saveCredentials")]
        public bool SaveCredentials { get; set; }
    }
}
