// Stand-in for the Android local-notification plug-in (static AndroidNotificationManager): no notification is
// scheduled on this host, so cancelling them all leaves nothing pending.
public static class AndroidNotificationManager
{
    public static void CancelAll()
    {
    }
}
