/*
 * Shows a short toast with the given text through CommunityToolkit.
 */
using CommunityToolkit.Maui.Alerts;

namespace Cloud.Dralenex.Shared.Maui.Helpers;

public static class NotificationHelper
{
    public static Task ShowToast(string text) => Toast.Make(text).Show();
}
