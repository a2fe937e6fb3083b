using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using FWmobile.API.ApiV3;
using FWmobile.API.Transfer.Alarm;
using FWmobile.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FWmobile.API.Transfer.Alarm
{
    /// <summary>
    /// The answer to an alarm.
    /// </summary>
    public enum FwAlarmFeedbackStatus
    {
        NotComing = 0,
        Coming = 10,
    }
}

namespace FWmobile.API
{
    /// <summary>
    /// The API instances the app shares.
    /// </summary>
    public static class FwMobileApiUtil
    {
        public static AuthenticationMobileApiV3 AuthenticationMobileApiV3Instance { get; } = new AuthenticationMobileApiV3();
        public static FwMobileApiv2 FwMobileApiv2Instance { get; } = new FwMobileApiv2();

        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Posts the body as JSON to the path under FwSettings.ServerUrl and returns the JSON answer.
        /// </summary>
        internal static async Task<JObject> PostAsync(string path, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using var response = await Client.PostAsync(FwSettings.ServerUrl.TrimEnd('/') + path, content);
            response.EnsureSuccessStatusCode();
            var text = await response.Content.ReadAsStringAsync();
            return string.IsNullOrEmpty(text) ? new JObject() : JObject.Parse(text);
        }
    }

    public class FwMobileApiv2
    {
        public Task SendAlarmFeedback(int alarmId, FwAlarmFeedbackStatus status) =>
            FwMobileApiUtil.PostAsync("/api/v2/alarm/feedback", new { AlarmId = alarmId, Status = (int)status });
    }
}

namespace FWmobile.API.ApiV3
{
    public class AuthenticationMobileApiV3
    {
        public Task RegisterPushToken(string token, PushContextDeviceType deviceType) =>
            FwMobileApiUtil.PostAsync("/api/v3/authentication/pushtoken", new { DeviceId = FwSettings.DeviceID, Token = token, DeviceType = deviceType.ToString() });

        /// <summary>
        /// Sends the device's refresh token and keeps the one that the server hands back.
        /// </summary>
        public async Task RenewRefreshToken()
        {
            var answer = await FwMobileApiUtil.PostAsync("/api/v3/authentication/refreshtoken", new { DeviceId = FwSettings.DeviceID, RefreshToken = FwSettings.RefreshToken });
            FwSettings.RefreshToken = (string)answer["RefreshToken"];
        }
    }
}
