/*
 * Maps each kind of push to its Android handler. Regular and info alarms share
 * AndroidAlarmPushType and differ only in the isInfo flag, which selects the "info" fallback
 * channel and pushType extra 3. Token-refresh pushes go to CrossDeviceRefreshTokenPushType with
 * the authentication API given to the constructor.
 */
using FWmobile.API.ApiV3;
using FWmobile.Push.PushTypes;

namespace FWmobile.Droid.PushTypes
{
    public class AndroidPushTypeFactoryStrategy : IPushTypeFactoryStrategy
    {
        private readonly AuthenticationMobileApiV3 _authenticationMobileApiV3;

        public AndroidPushTypeFactoryStrategy(AuthenticationMobileApiV3 authenticationMobileApiV3)
        {
            _authenticationMobileApiV3 = authenticationMobileApiV3;
        }

        public PushType CreateNoDataPush(NotificationObject notification)
        {
            return new AndroidNoDataPushType(notification);
        }

        public PushType CreateAlarmPush(AlarmFWPushData alarmFwPushData, NotificationObject notification)
        {
            return new AndroidAlarmPushType(alarmFwPushData, notification, false);
        }

        public PushType CreateInfoAlarmPush(AlarmFWPushData alarmFwPushData, NotificationObject notification)
        {
            return new AndroidAlarmPushType(alarmFwPushData, notification, true);
        }

        public PushType CreateTokenRefreshPush()
        {
            return new CrossDeviceRefreshTokenPushType(_authenticationMobileApiV3);
        }
    }
}
