using System;
using System.Threading.Tasks;
using FWmobile.API.ApiV3;
using Newtonsoft.Json;

namespace FWmobile.Push.PushTypes
{
    /// <summary>
    /// A received push; it runs one way while the app is in front and another while it is not.
    /// </summary>
    public abstract class PushType
    {
        public Task RunNotification(bool appIsRunning) => appIsRunning ? RunNotificationActiveApp() : RunNotificationBackgroundApp();

        /// <summary>
        /// Runs a push that opened the app, once the app is active.
        /// </summary>
        public virtual Task RunNotificationOnceActiveApp() => Task.CompletedTask;

        protected abstract Task RunNotificationActiveApp();

        protected abstract Task RunNotificationBackgroundApp();
    }

    public class NotificationObject
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Sound { get; set; }
        public int Critical { get; set; }
    }

    /// <summary>
    /// The fwdata of an alarm push.
    /// </summary>
    public class AlarmFWPushData
    {
        public int AlarmId { get; set; }
        public int AlarmschleifeId { get; set; }
    }

    /// <summary>
    /// Creates the platform's push types.
    /// </summary>
    public interface IPushTypeFactoryStrategy
    {
        PushType CreateNoDataPush(NotificationObject notification);
        PushType CreateAlarmPush(AlarmFWPushData alarmFwPushData, NotificationObject notification);
        PushType CreateInfoAlarmPush(AlarmFWPushData alarmFwPushData, NotificationObject notification);
        PushType CreateTokenRefreshPush();
    }

    /// <summary>
    /// Turns the pushType number and fwdata of a push into a push type: 0 no data, 1 refresh token, 2 alarm, 3 info alarm.
    /// </summary>
    public class PushTypeFactory
    {
        private readonly IPushTypeFactoryStrategy _strategy;

        public PushTypeFactory(IPushTypeFactoryStrategy strategy)
        {
            _strategy = strategy;
        }

        public PushType CreatePushType(int pushType, string fwdata, NotificationObject notification = null)
        {
            switch (pushType)
            {
                case 0:
                    return _strategy.CreateNoDataPush(notification);
                case 1:
                    return _strategy.CreateTokenRefreshPush();
                case 2:
                    return _strategy.CreateAlarmPush(JsonConvert.DeserializeObject<AlarmFWPushData>(fwdata), notification);
                case 3:
                    return _strategy.CreateInfoAlarmPush(JsonConvert.DeserializeObject<AlarmFWPushData>(fwdata), notification);
                default:
                    throw new ArgumentOutOfRangeException(nameof(pushType));
            }
        }
    }

    /// <summary>
    /// Renews the device's refresh token, whether the app is running or not.
    /// </summary>
    public class CrossDeviceRefreshTokenPushType : PushType
    {
        private readonly AuthenticationMobileApiV3 _authenticationMobileApiV3;

        public CrossDeviceRefreshTokenPushType(AuthenticationMobileApiV3 authenticationMobileApiV3)
        {
            _authenticationMobileApiV3 = authenticationMobileApiV3;
        }

        protected override Task RunNotificationActiveApp() => _authenticationMobileApiV3.RenewRefreshToken();

        protected override Task RunNotificationBackgroundApp() => _authenticationMobileApiV3.RenewRefreshToken();
    }
}
