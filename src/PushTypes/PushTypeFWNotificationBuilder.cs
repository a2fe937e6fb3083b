/*
 * Describes how a push type supplies its notification builder and settings.
 */
using AndroidX.Core.App;

namespace FWmobile.Droid.PushTypes
{
    public interface PushTypeFWNotificationBuilder
    {
        int PendingIntentId { get; }
        bool CanBypassDnD { get; }

        NotificationCompat.Builder CreateBuilder();
    }
}
