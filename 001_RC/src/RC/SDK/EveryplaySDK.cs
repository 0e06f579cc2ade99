/*
 * Init passes the inspector-assigned manager to EveryplayManager.Init at most once. The static
 * calls then forward to EveryplayManager.Instance, each guarded by EveryplayManager.WasInit rather
 * than by this component's WasInit.
 */
using UnityEngine;

namespace RC.SDK
{
    /// <summary>
    /// Static facade over EveryplayManager. Until the manager is initialized, every call does
    /// nothing and VideoBufferIsActive reads false.
    /// </summary>
    public class EveryplaySDK : BaseSDK
    {
        [SerializeField]
        private EveryplayManager everyplayManager;

        public override void Init()
        {
            // With no manager assigned, WasInit stays false, so a later Init call can still
            // succeed.
            if (!WasInit && everyplayManager != null && !EveryplayManager.WasInit)
            {
                EveryplayManager.Init(everyplayManager);
                WasInit = true;
            }
        }

        public static bool VideoBufferIsActive
        {
            // && short-circuits, so Instance is read only after the manager reports that it is
            // initialized.
            get { return EveryplayManager.WasInit && EveryplayManager.Instance.VideoBufferIsActive; }
        }

        public static void StartRecording()
        {
            if (EveryplayManager.WasInit)
                EveryplayManager.Instance.StartRecording();
        }

        public static void StopRecording()
        {
            if (EveryplayManager.WasInit)
                EveryplayManager.Instance.StopRecording();
        }

        public static void PauseRecording()
        {
            if (EveryplayManager.WasInit)
                EveryplayManager.Instance.PauseRecording();
        }

        public static void ResumeRecording()
        {
            if (EveryplayManager.WasInit)
                EveryplayManager.Instance.ResumeRecording();
        }
    }
}
