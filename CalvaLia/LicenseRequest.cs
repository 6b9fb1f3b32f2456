/*
 * JSON shapes for license activation: a request with key, account, device type and device ID, and
 * a response wrapping a status code and a nested result with status, message and ID.
 */
using Newtonsoft.Json;
namespace CalvaLia
{
    [JsonObject("licenseRequest")]
    public class LicenseRequest
    {
        [JsonProperty("licenseKey")]
        public string LicenseKey { get; set; }
        [JsonProperty("accountName")]
        public string AccountName { get; set; }
        [JsonProperty("deviceType")]
        public string DeviceType { get; set; }
        [JsonProperty("deviceID")]
        public string DeviceID { get; set; }
    }

    [JsonObject("licenseResponse")]
    public class LicenseResponse
    {
        [JsonProperty("statusCode")]
        public string StatusCode { get; set; }

        [JsonProperty("result")]
        public LicenseResult Result { get; set; }
    }
    [JsonObject("licenseResult")]
    public class LicenseResult
    {
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
        /// <summary>
        /// LoginPage treats a non-null ID as successful activation and persists it as LicenseID; a
        /// null ID means its message is shown instead.
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; set; }
    }
}
