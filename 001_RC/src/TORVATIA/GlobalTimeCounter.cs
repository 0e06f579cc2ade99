/*
 * Counts alarms, stopwatches and timers against the wall clock and carries them across app pauses
 * and restarts through PlayerPrefs. One persistent GlobalTimeCounter instance drives everything
 * from LateUpdate: each frame it measures real elapsed UTC seconds, counts alarms down, counts
 * stopwatches up and advances running Timer objects, firing static callbacks when an alarm or
 * timer finishes. Pause, focus loss, quit and disable save state and uptime; resume and focus
 * reload it and add the time spent away. That time comes either from the local save time or, for
 * server-validated entries, from an NTP-based difference that may be applied later when NTP
 * reports a date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RC.UI;
using UnityEngine;

/* НУЖНО ДЛЯ ПОСЧИТЫВАНИЯ АЛАРМОВ В ФОНОВОМ РЕЖИМЕ */
namespace RC {
  /// <summary>
  /// All state is static and shared process-wide; the instance only supplies Unity callbacks.
  /// InitGlobalTimeCounter must run first, because showApplicationAction does nothing until
  /// StartTimeCounter sets canLoad, and reloadWithValidationTime needs Instance.
  /// </summary>
  public class GlobalTimeCounter : MonoBehaviour {
    static GlobalTimeCounter instanceCache = null;
    /// <summary>
    /// Decides what offline time a loaded Timer receives: OnlyRealtimeTime none, LocalTime the gap
    /// since the local save time, ServerTime the NTP-based gap. It is saved as its integer value,
    /// 0, 1 or 2.
    /// </summary>
    public enum TimerType  {
      OnlyRealtimeTime,
      LocalTime,
      ServerTime
    };

    /// <summary>
    /// Initialised to no-op lambdas so they can be invoked without a null check; subscribers add
    /// with +=.
    /// </summary>
    public static Action<string> AlarmActivate = alarmID => { };
    public static Action<string> NewAlarmAdded = alarmID => { };
    public static Action<int> OnApplicationActive = state => { };
    public static Action NewDayHasCome = () => { };

    /// <summary>
    /// Each Timer owns exactly one LinkedListNode, created in its constructor, so it can sit in
    /// mActiveTimers at most once and be removed in constant time; mIdToTimer maps its Id to that
    /// node.
    /// </summary>
    public sealed class Timer {
      public readonly string Id;
      public readonly LinkedListNode<Timer> node;
      public Timer(string id) {
        this.Id = id;
        node = new LinkedListNode<Timer>(this);
      }

      /// <summary>
      /// seconds counts up from zero; target is the finish point in seconds, and a target of zero
      /// or less makes the timer a stopwatch that never completes.
      /// </summary>
      public float seconds;
      public float target;
      public TimerType type;

      public Action<Timer> OnLoadAction;
      public Action<Timer> OnSaveAction;
      public Action<Timer> OnTimeHasComeAction;

      /// <summary>
      /// Example: target 60 and seconds 45 give Remaining 15 and Overtime 0; seconds 70 gives
      /// Remaining 0 and Overtime 10.
      /// </summary>
      public bool IsComplete { get { return target > 0f && seconds >= target; } }
      public bool IsStopwatches { get { return target <= 0f; } }
      public bool IsActive { get { return node.List == mActiveTimers; } }
      public float Remaining { get { return Math.Max(0f, target - seconds); } }
      public float Overtime { get { return Math.Max(0f, seconds - target); } }

      /// <summary>
      /// Copies only seconds, target and type, leaving this timer's callbacks as they were, which
      /// lets AddTimer and loadTimers update a registered timer without losing its handlers.
      /// </summary>
      public Timer SetParameters(Timer otherTimer) {
        this.seconds = otherTimer.seconds;
        this.target = otherTimer.target;
        this.type = otherTimer.type;
        return this;
      }

      public Timer SetParameters(TimerType type, float target, float seconds = 0f) {
        this.seconds = seconds;
        this.target= target;
        this.type = type;
        return this;
      }

      /// <summary>
      /// Also copies the three callbacks, so both timers then invoke the same handler delegates.
      /// </summary>
      public Timer SetAll(Timer otherTimer) {
        this.seconds = otherTimer.seconds;
        this.target = otherTimer.target;
        this.type = otherTimer.type;

        this.OnLoadAction = otherTimer.OnLoadAction;
        this.OnSaveAction = otherTimer.OnSaveAction;
        this.OnTimeHasComeAction = otherTimer.OnTimeHasComeAction;
        return this;
      }

      /// <summary>
      /// Appends to the active list only if not already there; seconds are kept, so a disabled
      /// timer resumes where it stopped.
      /// </summary>
      public void Run() {
        if (node.List != mActiveTimers) {
          mActiveTimers.AddLast(node);
        }
      }

      /// <summary>
      /// The offset replaces seconds only when the timer was not running; on an already active
      /// timer the call does nothing.
      /// </summary>
      public void Run(float offset) {
        if (node.List != mActiveTimers) {
          seconds = offset;
          mActiveTimers.AddLast(node);
        }
      }

      /// <summary>
      /// Returns false when the timer is not running. The timer stays registered in mIdToTimer, so
      /// GetOrCreateTimer with the same id returns this instance again.
      /// </summary>
      public bool Disable() {
        var list = node.List;
        if (list != mActiveTimers) {
          return false;
        }

        list.Remove(node);
        return true;
      }

      public void OnSave() {
        if (OnSaveAction != null) {
          OnSaveAction(this);
        }
      }

      public void OnLoad() {
        if (OnLoadAction != null) {
          OnLoadAction(this);
        }
      }

      public void OnTimeHasCome() {
        if (OnTimeHasComeAction != null) {
          OnTimeHasComeAction(this);
        }
      }

      /// <summary>
      /// Accepts three slash-separated layouts; an id containing '/' yields extra parts and is
      /// misread or rejected. Any failure logs an error and returns null, which loadTimers skips.
      /// Example: "chest/12.5/60/2" gives seconds 12.5, target 60 and ServerTime.
      /// </summary>
      public static Timer Parse(string str) {
        var strs = str.Split('/');
        string id = null;
        float seconds, target;
        int intType;
        bool boolType;
        switch (strs.Length) {
          case 4: // id/seconds/target/type
            id = strs[0];
            if (!(id != null && id.Length > 0)) {
              return LogError("(2ab584-4-1) Wrong ID, strs.Length:4, str:" + str);
            }
            if (!float.TryParse(strs[1], out seconds)) {
              return LogError("(2ab584-4-2) Wrong seconds, strs.Length:4, str:" + str);
            }
            if (!float.TryParse(strs[2], out target)) {
              return LogError("(2ab584-4-3) Wrong target, strs.Length:4, str:" + str);
            }
            if (!int.TryParse(strs[3], out intType)) {
              return LogError("(2ab584-4-4) Wrong type, strs.Length:4, str:" + str);
            }
            // Only 0, 1 and 2 pass, so an integer outside the enum is rejected rather than cast.
            if (!Enum.IsDefined(typeof(TimerType), intType)) {
              return LogError("(2ab584-4-5) Wrong ID, strs.Length:4, str:" + str);
            }
            break;
          case 3: // id/target/type
            id = strs[0];
            if (!(id != null && id.Length > 0)) {
              return LogError("(2ab584-3-1) Wrong ID, strs.Length:3, str:" + str);
            }
            if (!float.TryParse(strs[1], out target)) {
              return LogError("(2ab584-3-2) Wrong target, strs.Length:3, str:" + str);
            }
            if (!bool.TryParse(strs[2], out boolType)) {
              return LogError("(2ab584-3-3) Wrong type, strs.Length:3, str:" + str);
            }
            seconds = 0;
            // In this layout the third part is a bool: true maps to ServerTime (2), false to
            // LocalTime (1), and seconds starts at zero.
            intType = boolType ? 2 : 1;
            break;
          // Two parts always produce a LocalTime timer starting at zero.
          case 2: // id/target
            id = strs[0];
            if (!(id != null && id.Length > 0)) {
              return LogError("(2ab584-2-1) Wrong ID, strs.Length:2, str:" + str);
            }
            if (!float.TryParse(strs[1], out target)) {
              return LogError("(2ab584-2-2) Wrong target, strs.Length:2, str:" + str);
            }
            seconds = 0;
            intType = 1;
            break;
          // Reached by an empty string, a lone id, or an id holding extra slashes.
          default:
            return LogError("(2ab584-0-0) Wrong Length, str:" + str);
        }

        Debug.LogFormat("(2ab584-0-1) Create new Timer. id:{0}, seconds:{1}, target:{2}, type:{3}", id, seconds, target, intType);
        return new Timer(id) {
          seconds = seconds,
          target = target,
          type = (TimerType)intType
        };
      }

      /// <summary>
      /// Always writes the four-part layout, so saved timers are read back through the first case
      /// of Parse.
      /// </summary>
      public override string ToString() {
        return string.Format("{0}/{1}/{2}/{3}", Id, seconds, target, (int)type);
      }

      public string RemainingToHHMMSS() {
        return TextFormatter.FormatTimeHhmmss(Remaining);
      }

      static Timer LogError(string message) {
        Debug.LogError(message);
        return null;
      }
    }

    /// <summary>
    /// Registry of every timer ever added, by id; the shown code never removes entries, so a
    /// disabled timer keeps its instance and callbacks.
    /// </summary>
    static Dictionary<string, LinkedListNode<Timer>> mIdToTimer = new Dictionary<string, LinkedListNode<Timer>>();
    /// <summary>
    /// Timers that advance each frame in updateTimers; they are also the only timers saveTimers
    /// writes.
    /// </summary>
    static LinkedList<Timer> mActiveTimers = new LinkedList<Timer>();
    /// <summary>
    /// Scratch list, reused each frame, of timers that reached their target.
    /// </summary>
    static List<LinkedListNode<Timer>> mListToComplete = new List<LinkedListNode<Timer>>();

/*  *****************************  Alarms old version *********************************/
    static DateTime oldTime;
    /// <summary>
    /// Set on each show; hideApplicationAction and GetApplicationUptime measure the current session
    /// from it.
    /// </summary>
    static DateTime showApplicationTime; // Время запуска последней сессии игрока
    // <<alarmid, time>>
    static Dictionary<string, float> allAlarms = new Dictionary<string, float>();
    /// <summary>
    /// Must hold the same keys as allAlarms, which maps ids to remaining seconds, since saveAlarms
    /// and reloadingAlarmsWithValidationTime index it by every alarm id. True means the alarm's
    /// offline time comes from the server difference.
    /// </summary>
    static Dictionary<string, bool> withValidationTime =  new Dictionary<string, bool>();

    /// <summary>
    /// Both stopwatch maps count up by Unity's scaled Time.deltaTime; only the real ones also get
    /// the offline gap added in loadAlarms. This class never writes either map to PlayerPrefs.
    /// </summary>
    static Dictionary<string, double> allStopwatches = new Dictionary<string, double>(); // чтобы показать сколько уже времени открыта
    static Dictionary<string, double> allRealStopwatches = new Dictionary<string, double>(); // чтобы показать сколько уже времени открыта

    /// <summary>
    /// Both start false until StartTimeCounter; after that exactly one is true, so repeated pause
    /// and focus events give one save per load.
    /// </summary>
    static bool canLoad = false;
    static bool canSave = false;

    static List<string> decAlarm = new List<string>();

    /// <summary>
    /// Wall-clock seconds since the previous LateUpdate, or since the last show or hide reset
    /// oldTime.
    /// </summary>
    static float deltatime = 0f;

    /// <summary>
    /// Private constructor; the component is created through Instantiate in InitGlobalTimeCounter.
    /// </summary>
    GlobalTimeCounter() {
    }

    static bool reloadWithValidationTimeCache = false;

    /// <summary>
    /// Result codes of getTimeNotInGameByServer; loaders treat any negative result as unavailable,
    /// the reload handlers compare against these exact values.
    /// </summary>
    const double NTP_IS_NOT_OK = -1;
    const double CAN_NOT_PARSE_DATE = -2;

    /// <summary>
    /// Setting true subscribes both reload handlers to NTP.DateChanged so server-based offline time
    /// is applied once NTP reports a date; setting false unsubscribes them. The equality check
    /// keeps a handler from being added twice.
    /// </summary>
    static bool reloadWithValidationTime {
      get { return reloadWithValidationTimeCache; }
      set {
        if (reloadWithValidationTimeCache == value) {
          return;
        }
        reloadWithValidationTimeCache = value;
        if (value) {
          NTP.DateChanged += Instance.reloadingAlarmsWithValidationTime;
          NTP.DateChanged += reloadTimersWithValid;
        } else {
          NTP.DateChanged -= Instance.reloadingAlarmsWithValidationTime;
          NTP.DateChanged -= reloadTimersWithValid;
        }
      }
    }

    public static GlobalTimeCounter Instance { get { return instanceCache; } }

    /// <summary>
    /// Only the first call creates the persistent copy; later calls are ignored, whatever component
    /// they pass.
    /// </summary>
    public static void InitGlobalTimeCounter(GlobalTimeCounter globalTimeCounter) {
      if (instanceCache == null) {
        var createdInstance = Instantiate<GlobalTimeCounter>(globalTimeCounter);
        instanceCache = createdInstance;
        Instance.StartTimeCounter();
      }
    }

    /// <summary>
    /// Resets oldTime so the first LateUpdate sees no huge gap, and arms canLoad so the first show
    /// or focus event loads saved state.
    /// </summary>
    public void StartTimeCounter() {
      Debug.LogWarning("StartTimer init");
      DontDestroyOnLoad(gameObject);
      oldTime = DateTime.UtcNow;
      canLoad = true;
      canSave = false;
    }

    /// <summary>
    /// Uses UTC wall-clock time rather than Time.deltaTime, so time scale does not affect alarms
    /// and timers; Math.Abs turns a backwards clock jump into positive time. oldTime is updated
    /// last so the next frame measures from here. Example: 16 ms between frames gives deltatime
    /// 0.016.
    /// </summary>
    void LateUpdate () {
      deltatime = Math.Abs((float)(oldTime - DateTime.UtcNow).TotalSeconds);
      checkAllAlarms();
      incrimentedStopwatch();
      incrimentedRealStopwatch();
      updateTimers();
      oldTime = DateTime.UtcNow;
    }

    /// <summary>
    /// Pause and focus can both fire for one transition; the canLoad and canSave guards make the
    /// second call do nothing.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
      if (pauseStatus) {
        hideApplicationAction();
      } else {
        showApplicationAction();
      }
    }

    void OnApplicationFocus(bool focusStatus) {
      if (focusStatus) {
        showApplicationAction();
      } else {
        hideApplicationAction();
      }
    }

    void OnApplicationQuit() {
      hideApplicationAction();
    }

    void OnDisable() {
      hideApplicationAction();
    }

    /// <summary>
    /// Keys are copied to a list first so values can be changed and entries removed while
    /// iterating.
    /// </summary>
    void checkAllAlarms(){
      decAlarm.Clear();
      decAlarm = allAlarms.Keys.ToList();
      foreach (var alarmID in decAlarm) {
        allAlarms[alarmID] -= deltatime;
      }
      clearCompletedAlarms();
    }

    /// <summary>
    /// Works on the snapshot from checkAllAlarms; ContainsKey skips ids an earlier AlarmActivate
    /// handler deleted in the same pass, and alarms added by handlers are checked next frame.
    /// Example: 0.01 s left and a 0.016 s frame give -0.006, so the alarm fires and is removed.
    /// </summary>
    void clearCompletedAlarms() {
      foreach (var alarmID in decAlarm) {
        if (allAlarms.ContainsKey(alarmID)) {
          if (allAlarms[alarmID] <= 0) {
            allAlarms.Remove(alarmID);
            if (withValidationTime.ContainsKey(alarmID)) {
              withValidationTime.Remove(alarmID);
            }
            GlobalTimeCounter.AlarmActivate(alarmID);
            // The daily alarm re-arms itself for the next local midnight as soon as it fires.
            if (alarmID.Equals("NewDayAlarm")) {
              createDailyAlarm();
            }
            if(SplashDevMenu.isLogDebugInfo) {
              Debug.Log("===> TORVATIA ACTIVE_ALARM: " + alarmID);
            }
          }
        }
      }
    }

    void incrimentedStopwatch() {
      var stopwatches = allStopwatches.Keys.ToList();
      foreach (var stopWatchID in stopwatches) {
        if (allStopwatches.ContainsKey(stopWatchID)) {
          allStopwatches[stopWatchID] += Time.deltaTime;
        }
      }
    }

    /// <summary>
    /// Same as incrimentedStopwatch; these differ from the plain stopwatches only by the offline
    /// gap added in loadAlarms.
    /// </summary>
    void incrimentedRealStopwatch() {
      var stopwatches = allRealStopwatches.Keys.ToList();
      foreach (var stopWatchID in stopwatches) {
        if (allRealStopwatches.ContainsKey(stopWatchID)) {
          allRealStopwatches[stopWatchID] += Time.deltaTime;
        }
      }
    }

    /// <summary>
    /// Resetting oldTime before loading keeps the time away from also reaching the next LateUpdate
    /// as deltatime; loadAlarms and loadTimers add it once instead. The NTP request goes out first,
    /// but its answer may arrive later through NTP.DateChanged.
    /// </summary>
    void showApplicationAction() {
      if (canLoad) {
        if(SplashDevMenu.isLogDebugInfo) {
          Debug.Log("TORVATIA *Show* ApplicationAction");
        }
        canLoad = false;
        canSave = true;

        oldTime = DateTime.UtcNow;

        NTP.RequestDate();
        loadAlarms();
        loadTimers();

        showApplicationTime = DateTime.UtcNow;
        GlobalTimeCounter.OnApplicationActive(1);
      }
    }

    /// <summary>
    /// Saves the current time first so getTimeNotInGame can measure the gap on the next load, then
    /// alarms and timers, then flushes PlayerPrefs.
    /// </summary>
    void hideApplicationAction() {
      if (canSave) {
        if(SplashDevMenu.isLogDebugInfo) {
          Debug.Log("TORVATIA *Hide* ApplicationAction");
        }
        canSave = false;
        canLoad = true;

        oldTime = DateTime.UtcNow;

        CoreDataSaver.SaveCurrentTime();
        saveAlarms();
        saveTimers();
        PlayerPrefs.Save();
        GlobalTimeCounter.OnApplicationActive(0);
        // ******** subtime for APPLICATION Uptime **************
        TimeSpan subTime;
        // Adds this session's length, clamped at zero when the clock went back, to the stored
        // total, kept as a tick string since PlayerPrefs has no 64-bit integer. Example: stored
        // 36,000,000,000 ticks (one hour) plus a ten-minute session saves 42,000,000,000.
        DateTime currentTime = DateTime.UtcNow;
        if((currentTime.Ticks - showApplicationTime.Ticks) > 0) {
          subTime = new TimeSpan(currentTime.Ticks - showApplicationTime.Ticks);
        } else {
          subTime = new TimeSpan(0);
        }

        if(SplashDevMenu.isLogDebugInfo) {
          Debug.Log("TORVATIA ApplicationUptime currentsession: " + subTime.TotalSeconds);
        }

        if (PlayerPrefs.HasKey("Globaltime.ApplicationUptime")) {
          long apptimeTick = Convert.ToInt64(PlayerPrefs.GetString("Globaltime.ApplicationUptime", "0"));
          subTime = subTime.Add(new TimeSpan(apptimeTick));
        }

        if (SplashDevMenu.isLogDebugInfo) {
          Debug.Log("TORVATIA ApplicationUptime total: " + subTime.TotalSeconds);
        }

        PlayerPrefs.SetString("Globaltime.ApplicationUptime", subTime.Ticks.ToString());
// ******** CoreDataSaver for APPLICATION openingGame ticks **************
        CoreDataSaver.SaveGameStopwatch();
        PlayerPrefs.Save();
      }
    }

    /// <summary>
    /// Stored total plus the time since the last show, truncated to whole seconds.
    /// </summary>
    public static int GetApplicationUptime() {
      DateTime currentTime = DateTime.UtcNow;
      TimeSpan subTime;
      if((currentTime.Ticks - showApplicationTime.Ticks) > 0) {
        subTime = new TimeSpan(currentTime.Ticks - showApplicationTime.Ticks);
      } else {
        subTime = new TimeSpan(0);
      }

      if (PlayerPrefs.HasKey("Globaltime.ApplicationUptime")) {
        long apptimeTick = Convert.ToInt64(PlayerPrefs.GetString("Globaltime.ApplicationUptime", "0"));
        subTime = subTime.Add(new TimeSpan(apptimeTick));
      }
      return (int)subTime.TotalSeconds;
    }

    /// <summary>
    /// Writes each alarm as id/remaining seconds/True or False, the three-part form loadAlarms
    /// reads back.
    /// </summary>
    void saveAlarms() {
      if (SplashDevMenu.isLogDebugInfo) {
        Debug.Log("SaveAlarms enter");
      }
      List<string> alarms = new List<string>();
      foreach (KeyValuePair<string, float> variable in allAlarms) {
        alarms.Add(variable.Key + "/" + variable.Value + "/" + withValidationTime[variable.Key]);
      }
      try {
        PlayerPrefsX.SetStringArray("AllAlarms", alarms.ToArray());
        if (SplashDevMenu.isLogDebugInfo) {
          Debug.Log("Alarms updated");
        }
      } catch (Exception e) {
        Debug.LogError(e.Message);
      }
    }

    /// <summary>
    /// Absolute difference, so a saved time later than now still counts as elapsed time, with a
    /// warning.
    /// </summary>
    double getTimeNotInGame() {
      DateTime lastSaveTime = DateTime.Parse(CoreDataLoader.GetSaveTime());
      if (SplashDevMenu.isLogDebugInfo) {
        Debug.Log("PrefsTime: " + lastSaveTime);
      }

      if (lastSaveTime > DateTime.UtcNow) {
        Debug.LogWarning("You time traveler");
      }

      return Math.Abs((lastSaveTime - DateTime.UtcNow).TotalSeconds);
    }

    /// <summary>
    /// Difference between the NTP date and the time saved under LocalTimeWasValid; returns -1 when
    /// NTP is not ready and -2 when that value can't be parsed.
    /// </summary>
    static double getTimeNotInGameByServer() {
      if (!NTP.IsOk) {
        return NTP_IS_NOT_OK;
      }

      DateTime validTime = NTP.Instance.DateNow;
      DateTime localTime;
      if (!DateTime.TryParse(PlayerPrefs.GetString("LocalTimeWasValid"), out localTime)) {
        return CAN_NOT_PARSE_DATE;
      }
      return (validTime - localTime).TotalSeconds;
    }

    /// <summary>
    /// Rebuilds alarms from PlayerPrefs and subtracts the time away: server-validated alarms use
    /// the server difference, the rest the local one. A negative server result counts as
    /// unavailable; it becomes zero and the reload handlers are subscribed to correct the alarms
    /// later.
    /// </summary>
    void loadAlarms() {
      if (SplashDevMenu.isLogDebugInfo) {
        Debug.Log("LoadAlarms active");
      }
      allAlarms.Clear();
      withValidationTime.Clear();

      var localTimeDelta = getTimeNotInGame();
      var serverTimeDelta = getTimeNotInGameByServer();

      if (serverTimeDelta < 0) {
        serverTimeDelta = 0;
        reloadWithValidationTime = true;
      } else {
        reloadWithValidationTime = false;
      }

      if (SplashDevMenu.isLogDebugInfo) {
        Debug.Log("DeltaTime: " + localTimeDelta);
      }
      // Real stopwatches exist only in memory; the local gap is added to those still present.
      var digitalViewsAlr = allRealStopwatches.Keys.ToList();
      foreach (var key in digitalViewsAlr) {
        allRealStopwatches[key] += localTimeDelta;
      }
      try {
        var strings = PlayerPrefsX.GetStringArray("AllAlarms").ToList();
        foreach (var avrTmp in strings) {
          // Accepts id/seconds/flag or id/seconds, the latter with flag false. Example:
          // "chest/300/False" after 120 s away leaves 180, after 400 s leaves -100 and fires next
          // frame. A bad number or flag, or a duplicate id, throws and stops loading the remaining
          // entries.
          var records = avrTmp.Split('/');
          bool wasValidationTime = records.Length == 3 ? bool.Parse(records[2]) : false;
          if (records.Length == 3 || records.Length == 2) {
            float leftTime;
            if (wasValidationTime) {
              leftTime = (float)(Convert.ToDouble(records[1]) - serverTimeDelta);
            } else {
              leftTime = (float)(Convert.ToDouble(records[1]) - localTimeDelta);
            }
            allAlarms.Add(records[0], leftTime);
            withValidationTime.Add(records[0], wasValidationTime);
          } else {
            Debug.LogWarning("Problem of loading alarm item");
          }
        }
      }
      catch (Exception e) {
        Debug.LogError(e.Message);
      }
      // Runs after the try block so the daily alarm exists even when loading failed.
      createDailyAlarm();
    }

    /// <summary>
    /// NTP.DateChanged handler. An unparsable stored time leaves the subscription for a later date;
    /// otherwise it unsubscribes so the correction is applied once, then subtracts the server
    /// difference from validated alarms only. Example: 600 s saved and 500 s reported give 100.
    /// </summary>
    void reloadingAlarmsWithValidationTime(DateTime date) {
      var serverTimeDelta = getTimeNotInGameByServer();
      if (serverTimeDelta == CAN_NOT_PARSE_DATE) {
        return;
      }
      reloadWithValidationTime = false;
      if (serverTimeDelta == NTP_IS_NOT_OK) {
        return;
      }
      
      List<string> needUpdateAlarmIds = new List<string>();
      foreach (var item in allAlarms.Keys) {
        if (withValidationTime[item]) {
          needUpdateAlarmIds.Add(item);
        } 
      }

      foreach (var item in needUpdateAlarmIds) {
        allAlarms[item] -= (float)serverTimeDelta;
      }
    }

    /// <summary>
    /// Targets the next local midnight: at 22:30 local time it sets 5400 s. NewDayHasCome fires
    /// whenever the alarm is created, including after a load where it was missing.
    /// </summary>
    void createDailyAlarm() {
      if (!AlarmIsActive("NewDayAlarm")) {
        DateTime newDate = DateTime.Today.AddDays(1);
        DateTime curDate = DateTime.Now;
        TimeSpan newTime = newDate - curDate;

        AddNewAlarm("NewDayAlarm", (float)newTime.TotalSeconds);
        GlobalTimeCounter.NewDayHasCome();
      }
    }

    /// <summary>
    /// Adding an existing id restarts it at zero.
    /// </summary>
    public static void AddStopwatch(string stopwatchID) {
      if (allStopwatches.ContainsKey(stopwatchID)) {
        allStopwatches[stopwatchID] = 0;
      } else {
        allStopwatches.Add(stopwatchID, 0);
      }
    }

    public static void AddRealStopwatch(string stopwatchID) {
      if (allRealStopwatches.ContainsKey(stopwatchID)) {
        allRealStopwatches[stopwatchID] = 0;
      } else {
        allRealStopwatches.Add(stopwatchID, 0);
      }
    }

    public static bool IsStopwatchEnabled(string stopwatchID) {
      return allStopwatches.ContainsKey(stopwatchID);
    }

    public static double GetTimeOfStopwatch(string stopwatchID) {
      return allStopwatches.ContainsKey(stopwatchID) ? allStopwatches[stopwatchID] : 0;
    }

    public static bool IsRealStopwatchEnabled(string stopwatchID) {
      return allRealStopwatches.ContainsKey(stopwatchID);
    }    

    public static double GetTimeOfrealStopwatch(string stopwatchID) {
      return allRealStopwatches.ContainsKey(stopwatchID) ? allRealStopwatches[stopwatchID] : 0;
    }

    public static bool DeleteStopwatch(string stopwatchID) {
      if (allStopwatches.ContainsKey(stopwatchID)) {
        return allStopwatches.Remove(stopwatchID);
      }
      return false;
    }

    public static bool DeleteRealStopwatch(string stopwatchID) {
      if (allRealStopwatches.ContainsKey(stopwatchID)) {
        return allRealStopwatches.Remove(stopwatchID);
      }
      return false;
    }

    public static bool AlarmIsActive(string alarmID) {
      if(SplashDevMenu.isLogDebugInfo) {
        Debug.Log("TORVATIA GlobalTimeCounter: AlarmIsActive " + alarmID + " " + allAlarms.ContainsKey(alarmID));
      }
      return allAlarms.ContainsKey(alarmID);
    }

    public static int CountOfAlarms {
      get { return allAlarms.Count; }
    }


    public static void ClearAllAlarms() {
      allAlarms.Clear();
      withValidationTime.Clear();
    }

    /// <summary>
    /// NewAlarmAdded fires before the alarm is stored. An existing id gets the new time and flag,
    /// restarting its countdown.
    /// </summary>
    public static void AddNewAlarm(string alarmID, float time, bool withValidation = false) {
      if (SplashDevMenu.isLogDebugInfo) {
        Debug.Log("TORVATIA GlobalTimeCounter: AddNewAlarm alarmID " + alarmID + " time " + time);
      }
      GlobalTimeCounter.NewAlarmAdded(alarmID);
      if (allAlarms.ContainsKey(alarmID)) {
        allAlarms[alarmID] = time;
        withValidationTime[alarmID] = withValidation;
      } else {
        allAlarms.Add(alarmID, time);
        withValidationTime.Add(alarmID, withValidation);
      }
    }

    /// <summary>
    /// Removes the flag together with the alarm so both maps keep the same keys.
    /// </summary>
    public static bool DeleteAlarm(string alarmID) {
      if (allAlarms.ContainsKey(alarmID)) {
        withValidationTime.Remove(alarmID);
        return allAlarms.Remove(alarmID);
      }
      return false;
    }

    /// <summary>
    /// Returns -1 for an unknown id; a loaded alarm can also hold a negative value until the next
    /// frame fires it, and AlarmIsActive tells the cases apart.
    /// </summary>
    public static float GetLeftTime(string alarmID) { // SECOND!!!!!!!!!
      if (allAlarms.ContainsKey(alarmID)) {
        return allAlarms[alarmID];
      }
      return -1;
    }



    // =================================================
    
    public static Timer GetOrCreateTimer(string id) {
      // Builds a new Timer on each call; when the id is already registered that new one is dropped
      // and the registered one returned.
      return GetOrAddNode(new Timer(id)).Value;
    }

    public static Timer GetOrAddTimer(Timer timer) {
      return GetOrAddNode(timer).Value;
    }

    public static LinkedListNode<Timer> GetOrCreateNode(string id) {
      return GetOrAddNode(new Timer(id));
    }

    /// <summary>
    /// If the id is registered the given timer is ignored, settings and callbacks included;
    /// otherwise its own node is registered. Registering does not start it.
    /// </summary>
    public static LinkedListNode<Timer> GetOrAddNode(Timer timer) {
      string id = timer.Id;
      if (mIdToTimer.ContainsKey(id)) {
        return mIdToTimer[id];
      }

      var node = timer.node;
      mIdToTimer[id] = node;
      return node;
    }

    /// <summary>
    /// Stops the timer but keeps it registered; returns false for an unknown id or a timer that is
    /// not running.
    /// </summary>
    public static bool DeleteTimerById(string id) {
      if (!mIdToTimer.ContainsKey(id)) {
        return false;
      }

      return mIdToTimer[id].Value.Disable();
    }

    /// <summary>
    /// Copies seconds, target and type onto the registered timer, keeping its callbacks, and starts
    /// it if stopped. An already running timer is not added twice, but its seconds are still
    /// replaced.
    /// </summary>
    public static Timer AddTimer(Timer timer) {
      var node = GetOrAddNode(timer);
      var existsTimer = node.Value.SetParameters(timer);
      existsTimer.Run();
      return existsTimer;
    }

    // =================================================

    void saveTimers() {
      // OnSave runs before ToString so a callback can adjust the values written. Only running
      // timers are saved, so stopped ones are not restored on load.
      List<string> timers = new List<string>();
      foreach (var timer in mActiveTimers) {
        timer.OnSave();
        timers.Add(timer.ToString());
      }
      try {
        PlayerPrefsX.SetStringArray("AllTimers", timers.ToArray());
        if (SplashDevMenu.isLogDebugInfo) {
          Debug.Log("Timers updated");
        }
      } catch (Exception e) {
        Debug.LogError(e.Message);
      }
    }

    /// <summary>
    /// Clearing detaches every node so loaded timers can be appended again. A saved id that is
    /// already registered updates that instance, so callbacks set before loading survive; OnLoad
    /// runs after the offline time is added.
    /// </summary>
    void loadTimers() {
      if (SplashDevMenu.isLogDebugInfo) {
        Debug.Log("(79122f-0) LoadTimers active");
      }
      mActiveTimers.Clear();

      var localTimeDelta = getTimeNotInGame();
      var serverTimeDelta = getTimeNotInGameByServer();

      if (serverTimeDelta < 0) {
        serverTimeDelta = 0;
        reloadWithValidationTime = true;
      }

      if (SplashDevMenu.isLogDebugInfo) {
        Debug.Log("(79122f-1) DeltaTime: " + localTimeDelta);
      }

      try {
        var timers = PlayerPrefsX.GetStringArray("AllTimers").ToList();
        foreach (var avrTmp in timers) {
          Timer parsedTimer = Timer.Parse(avrTmp);
          if (parsedTimer == null) {
            continue;
          }
          var node = GetOrAddNode(parsedTimer);
          var timer = node.Value.SetParameters(parsedTimer);
          // LocalTime gets the local gap, ServerTime the server gap (zero when unavailable,
          // corrected later by reloadTimersWithValid), OnlyRealtimeTime nothing. Example: a
          // LocalTime timer saved at 30 s with 50 s away resumes at 80 s.
          switch (timer.type) {
            case TimerType.LocalTime:
              timer.seconds += (float)localTimeDelta;
              break;
            case TimerType.ServerTime:
              timer.seconds += (float)serverTimeDelta;
              break;
          }
          // A duplicate id in the saved array makes AddLast throw because its node is already in
          // the list, which ends loading of the rest.
          mActiveTimers.AddLast(node);
          timer.OnLoad();
        }
      } catch (Exception e) {
        Debug.LogError(e.Message);
      }
    }

    /// <summary>
    /// Static NTP.DateChanged handler with the same rules as reloadingAlarmsWithValidationTime,
    /// adding the server gap to running ServerTime timers; both codes are exact in float, so the
    /// comparisons hold. A timer pushed past its target completes next frame.
    /// </summary>
    static void reloadTimersWithValid(DateTime time) {
      float serverTimeDelta = (float)getTimeNotInGameByServer();
      if (serverTimeDelta == CAN_NOT_PARSE_DATE) {
        return;
      }

      reloadWithValidationTime = false;

      if (serverTimeDelta == NTP_IS_NOT_OK) {
        return;
      }

      foreach (var timer in mActiveTimers) {
        if (timer.type == TimerType.ServerTime) {
          timer.seconds += serverTimeDelta;
        }
      }
    }

    /// <summary>
    /// Next is read before Remove, which detaches the node. Finished timers leave the active list
    /// before any callback runs, so OnTimeHasCome may call Run to restart and callbacks can change
    /// the list safely. Example: target 10, seconds 9.99 and a 0.016 s frame give 10.006,
    /// completing with Overtime 0.006.
    /// </summary>
    void updateTimers() {
      mListToComplete.Clear();

      // Only logs; the whole gap is still added to every running timer.
      if (deltatime > 60f) {
        Debug.LogWarning("deltatime:" + deltatime);
      }

      for (var node = mActiveTimers.First; node != null; ) {
        var next = node.Next;
        var timer = node.Value;

        timer.seconds += deltatime;
        if (timer.target > 0 && timer.seconds >= timer.target) {
          mListToComplete.Add(node);
          mActiveTimers.Remove(node);
        }
        node = next;
      }

      foreach (var node in mListToComplete) {
        var timer = node.Value;
        timer.OnTimeHasCome();
      }
    }
  }
}
