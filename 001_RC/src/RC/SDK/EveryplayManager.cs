/*
 * Keeps one persistent Everyplay manager that records and shares gameplay video. The static Init
 * instantiates a prefab copy once and marks it initialised. Recording becomes usable when the
 * SDK's ready event reports a supported device and recording while the game's Everyplay option is
 * on, or when that option changes. Each public operation returns at once while
 * EveryplayReadyForRecording is false. VideoBufferIsActive tracks a recording started here that
 * has not yet been stopped or shared; pause, resume and stop depend on it.
 */
using System.Collections.Generic;
using RC.SDK;
using RC.UI;
using UnityEngine;

namespace RC.SDK
{
    /// <summary>
    /// Класс Everyplay отвечает за подгрузку и запуск SDK и формирует доступ к его функционалу.
    /// </summary>
    public sealed class EveryplayManager : BaseSDKManager
    {
        private static EveryplayManager instanceCache;

        /// <summary>
        /// Gates every public method. It is set by OnReadyForRecording and overwritten with the
        /// option's value whenever the option changes.
        /// </summary>
        public bool EveryplayReadyForRecording;
        /// <summary>
        /// True from StartRecording until StopRecording or ShareVideo. Pause and resume act only
        /// while it is set, and stop also needs the SDK to report that it is recording.
        /// </summary>
        public bool VideoBufferIsActive;

        private EveryplayManager()
        {
        }

        public static EveryplayManager Instance
        {
            get { return instanceCache; }
        }

        public static bool WasInit
        {
            get
            {
                if (Instance != null && Instance.InitWasSuccess)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Only the first call instantiates and initialises a copy of the prefab; later calls are
        /// ignored while the cached copy exists.
        /// </summary>
        public static void Init(EveryplayManager everyplayManager)
        {
            if (instanceCache == null)
            {
                var obj = Instantiate(everyplayManager);   //создаем префаб Everyplay            
                instanceCache = obj; //Записываем в instanceCache
                Instance.InitEveryplay(); //проводим старт компонента
            }
        }

        public void InitEveryplay() //init Everyplay
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.initEveryplay : Everyplay init");
            DontDestroyOnLoad(gameObject);  //Говорим компоненту ниразу не уничтожать этот префаб
            InitWasSuccess = true;
        }

        /// <summary>
        /// Each handler added here is removed in OnDisable, so a disabled manager gets no SDK or
        /// option callbacks.
        /// </summary>
        private void OnEnable()
        {
            Everyplay.ReadyForRecording += OnReadyForRecording;
            Everyplay.RecordingStarted += RecordingStarted;
            Everyplay.RecordingStopped += RecordingStopped;
            Everyplay.FaceCamRecordingPermission += FaceCamRecordingPermission;
            CoreDataOptions.EveryplayVideoRecordingActiveCacheWasChanged += EveryplayVideoRecordingActiveCacheWasChanged;
        }

        private void OnDisable()
        {
            Everyplay.ReadyForRecording -= OnReadyForRecording;
            Everyplay.RecordingStarted -= RecordingStarted;
            Everyplay.RecordingStopped -= RecordingStopped;
            Everyplay.FaceCamRecordingPermission -= FaceCamRecordingPermission;
            CoreDataOptions.EveryplayVideoRecordingActiveCacheWasChanged -= EveryplayVideoRecordingActiveCacheWasChanged;
        }

        public void StartRecording()
        {
            if (!EveryplayReadyForRecording)
                return;

            // If the SDK is already recording, nothing changes, including VideoBufferIsActive.
            if (Everyplay.IsRecording()) return;
            Everyplay.StartRecording();
            VideoBufferIsActive = true;
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.StartRecording.");
        }

        public void StopRecording()
        {
            if (!EveryplayReadyForRecording)
                return;

            // Both conditions are required, so a recording this manager did not start, or already
            // shared, is left running.
            if (!Everyplay.IsRecording() || !VideoBufferIsActive) return;
            Everyplay.StopRecording();
            VideoBufferIsActive = false;
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.StopRecording.");
        }

        public void PauseRecording()
        {
            if (!EveryplayReadyForRecording)
                return;

            // Requires that the SDK is not already paused, so repeated calls do nothing.
            // ResumeRecording mirrors this check.
            if (!Everyplay.IsPaused() && VideoBufferIsActive)
            {
                Everyplay.PauseRecording();
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.PauseRecording.");
            }
        }

        public void ResumeRecording()
        {
            if (!EveryplayReadyForRecording)
                return;

            if (Everyplay.IsPaused() && VideoBufferIsActive)
            {
                Everyplay.ResumeRecording();
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.ResumeRecording.");
            }
        }

        public void OpenEveryplay()
        {
            if (!EveryplayReadyForRecording)
                return;

            Everyplay.Show();
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.OpenEveryplay : Show.");
        }

        public void OpenEveryplay(string path)
        {
            if (!EveryplayReadyForRecording)
                return;

            Everyplay.ShowWithPath(path);
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.OpenEveryplay : ShowWithPath " + path + ".");
        }

        public void EditVideo()
        {
            if (!EveryplayReadyForRecording)
                return;

            Everyplay.PlayLastRecording();
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.EditVideo : PlayLastRecording.");
        }

        public void ShareVideo(int levelId, string distance)
        {
            if (!EveryplayReadyForRecording)
                return;

            // Stops first so the clip is finished before metadata is attached and the sharing
            // dialog opens. For example, ShareVideo(3, "1200") tags the video with level 3's share
            // name and distance "1200".
            StopRecording();
            var metaData = new Dictionary<string, object>();

            string locationString = CoreData.gameMode.GetLevelNameForShareVideo(levelId);

            metaData["location"] = locationString;
            metaData["distance"] = distance;
            Everyplay.SetMetadata(metaData);
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.ShareVideo : SetMetadata.");

            Everyplay.ShowSharingModal();
            VideoBufferIsActive = false;
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.ShareVideo : ShowSharingModal.");
        }

        private void OnReadyForRecording(bool enabled)
        {
            // Each failed check returns without touching EveryplayReadyForRecording, so its
            // earlier value stays. A false enabled argument is ignored the same way.
            if (!Everyplay.IsSupported())
            { //если не поддерживается
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.OnReadyForRecording : Not supported current device.");
                return;
            }

            if (!Everyplay.IsRecordingSupported())
            { //если запись не поддерживается
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.OnReadyForRecording : Recording not supported.");
                return;
            }

            if (enabled)
            {
                if (!CoreDataOptions.EveryplayVideoRecordingActive)
                {
                    if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.OnReadyForRecording : Everyplay turn off.");
                    return;
                }

                EveryplayReadyForRecording = true;
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.OnReadyForRecording : Was active.");
            }
        }

        private void RecordingStarted()
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.RecordingStarted.");
        }

        private void RecordingStopped()
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.RecordingStopped.");
        }

        private void FaceCamRecordingPermission(bool granted)
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("EveryplayManager.FaceCamRecordingPermission : granted = " + granted + ".");
        }

        private void EveryplayVideoRecordingActiveCacheWasChanged()
        {
            // Copies the option value, which enables or disables every public method at once. The
            // support checks of OnReadyForRecording are not repeated here.
            EveryplayReadyForRecording = CoreDataOptions.EveryplayVideoRecordingActive;
        }

    }
}
