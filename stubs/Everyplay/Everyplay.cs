// Stand-in for the Everyplay video-recording SDK (static Everyplay): this device does not support Everyplay, so
// nothing is recorded or shown and no event is raised.
using System.Collections.Generic;

public static class Everyplay
{
    public delegate void ReadyForRecordingDelegate(bool enabled);
    public delegate void RecordingStartedDelegate();
    public delegate void RecordingStoppedDelegate();
    public delegate void FaceCamRecordingPermissionDelegate(bool granted);

    public static event ReadyForRecordingDelegate ReadyForRecording;
    public static event RecordingStartedDelegate RecordingStarted;
    public static event RecordingStoppedDelegate RecordingStopped;
    public static event FaceCamRecordingPermissionDelegate FaceCamRecordingPermission;

    private static Dictionary<string, object> metadata = new Dictionary<string, object>();

    public static bool IsSupported()
    {
        return false;
    }

    public static bool IsRecordingSupported()
    {
        return false;
    }

    public static bool IsRecording()
    {
        return false;
    }

    public static bool IsPaused()
    {
        return false;
    }

    // Without support the recording calls do nothing, as the SDK does on such devices.
    public static void StartRecording() { }
    public static void StopRecording() { }
    public static void PauseRecording() { }
    public static void ResumeRecording() { }
    public static void Show() { }
    public static void ShowWithPath(string path) { }
    public static void PlayLastRecording() { }
    public static void ShowSharingModal() { }

    public static void SetMetadata(Dictionary<string, object> values)
    {
        foreach (KeyValuePair<string, object> pair in values)
        {
            metadata[pair.Key] = pair.Value;
        }
    }
}
