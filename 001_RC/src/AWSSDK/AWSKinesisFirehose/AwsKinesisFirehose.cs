/*
 * Ships text to an Amazon Kinesis Firehose delivery stream along two paths. In the first,
 * PutRecord(string) appends lines to an in-memory buffer, and Send uploads that buffer as one
 * record at most once a minute. A second buffer collects lines while an upload is in flight, and
 * both buffers go to a file whenever the app loses focus, pauses or quits. In the second,
 * LogMessageThreadedHandle turns Unity log entries into JSON lines and queues them for the
 * background SaveLogs thread. That thread writes them to a local log file and to hash-named files,
 * which the next Create uploads and deletes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System;
using System.Text;
using System.IO;
using Amazon;
using Amazon.Runtime;
using Amazon.SecurityToken.Model;
using Amazon.KinesisFirehose;
using Amazon.KinesisFirehose.Model;


namespace AWSSDK.AWSKinesisFirehose
{
    /// <summary>
    /// Built only through Create, which sets every field before the object is used; a component
    /// added any other way has no client, buffers or filter.
    /// </summary>
    public class AwsKinesisFirehose : MonoBehaviour
    {
        /// <summary>
        /// Wakes the SaveLogs thread, either when a log line has been queued or when the component
        /// shuts down; as an auto-reset event, one signal releases one wait.
        /// </summary>
        protected readonly AutoResetEvent _condition = new AutoResetEvent(false);
        /// <summary>
        /// Guards _messagesQueue, which the logging path writes and the SaveLogs thread drains.
        /// </summary>
        protected readonly object _messageQueueLock = new object();
        protected readonly object _messagesFilterLock = new object();

        private static readonly string LOCAL_FILE_NAME = "output.log";
        /// <summary>
        /// Holds both request buffers between runs, under persistentDataPath.
        /// </summary>
        private static readonly string RequestQueueFileName = "FirehoseQueue.dat";
        private static readonly string PERSISTENT_DATA_PATH = Application.persistentDataPath;
        /// <summary>
        /// Upper bound in bytes for the pending request buffers and for each rolled Kinesis log
        /// file.
        /// </summary>
        private static readonly int MAX_BUFFER_SIZE = 1024 * 1000; //~1Mb

        /// <summary>
        /// Minimum gap between two uploads started by Send, unless lastSendDate is reset to
        /// MinValue.
        /// </summary>
        private static readonly TimeSpan SendTimeInterval = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Volatile because the SaveLogs thread polls it while the main thread sets it on quit or
        /// destroy.
        /// </summary>
        protected volatile bool _destroyed;
        protected string _deviceId;
        protected IAmazonKinesisFirehose _kinesisClient;
        /// <summary>
        /// A dot plus the config hash, so SendKinesisFiles only picks up files written under an
        /// identical config.
        /// </summary>
        protected string _kinesisFileExtension;
        protected string _localFileName;
        protected string _sessionId;
        protected string _streamName;
        /// <summary>
        /// Serialized log lines waiting for SaveLogs; the thread takes the whole content in one go.
        /// </summary>
        protected Queue<string> _messagesQueue = new Queue<string>();
        protected HashSet<LogType> _messagesFilter;

        /// <summary>
        /// Collects new lines while an upload is in flight, because requestQueue is then the Data
        /// of the record being sent.
        /// </summary>
        private MemoryStream requestQueueBack = null;

        /// <summary>
        /// Lines not yet uploaded; after a successful send it is replaced by the back buffer.
        /// </summary>
        private MemoryStream requestQueue = null;
        /// <summary>
        /// True from the start of an upload until OnPutRecordFinished; it routes PutRecord to the
        /// back buffer and blocks a second Send.
        /// </summary>
        private bool isSending = false;
        /// <summary>
        /// Set by ForceSend during an upload, so the next upload starts as soon as the current one
        /// finishes.
        /// </summary>
        private bool forceNextSend = false;
        /// <summary>
        /// The default value equals DateTime.MinValue, so the first Send is never held back by the
        /// interval.
        /// </summary>
        private DateTime lastSendDate = new System.DateTime();

        /// <summary>
        /// Create AwsKinesisFirehose object with specified config.
        /// </summary>
        /// <param name="config">Config for AwsKinesisFirehose.</param>
        /// <returns>Returns AwsKinesisFirehose object.</returns>
        public static AwsKinesisFirehose Create(AwsKinesisConfig config)
        {
            // Computed first because it names the GameObject, the local log file and the extension
            // of the Kinesis files.
            string configHash = GenerateConfigHash(config);

            var gameObject = new GameObject(config.GameObjectName);
            var awsKinesis = gameObject.AddComponent<AwsKinesisFirehose>();
            awsKinesis._deviceId = config.DeviceId;
            awsKinesis._sessionId = config.SessionId;
            awsKinesis._streamName = config.StreamName;
            awsKinesis._kinesisFileExtension = "." + configHash;
            awsKinesis._localFileName = configHash + "_" + LOCAL_FILE_NAME;
            awsKinesis._messagesFilter = new HashSet<LogType>(config.LogLevels);

            gameObject.name = gameObject.name + '_' + configHash;

            // Keeps the uploader and its buffers alive across scene loads.
            DontDestroyOnLoad(gameObject);
            // The SDK's async calls run through a UnityInitializer; one is attached only if none
            // exists yet.
            if (UnityInitializer.Instance == null)
            {
                UnityInitializer.AttachToGameObject(gameObject);
            }

            AWSCredentials awsCreds = new Credentials()
            {
                AccessKeyId = config.AccessKeyId,
                SecretAccessKey = config.SecretAccessKey
            };

            awsKinesis._kinesisClient = new AmazonKinesisFirehoseClient(awsCreds, config.Region);
            // Runs before the SaveLogs thread starts, so the directory listing cannot include the
            // file this session is about to create.
            awsKinesis.SendKinesisFiles();

            var thread = new Thread(awsKinesis.SaveLogs)
            {
                IsBackground = true
            };

            // SaveLogs reads index 0 as "write local log" and index 1 as "write Kinesis files".
            thread.Start(new bool[] { config.WriteLocalLogs, config.WriteKinesisLogs });

            // The buffers must exist before Send; any lines saved by the last session are sent
            // right away, since lastSendDate is still MinValue.
            awsKinesis.LoadRequestQueueFromFile();
            awsKinesis.Send();

            return awsKinesis;
        }

        void OnEnable()
        {
            // Removes the throttle whenever the component is enabled, so the next Send may upload
            // at once.
            lastSendDate = System.DateTime.MinValue;
        }

        /// <summary>
        /// Regaining focus tries an upload; losing it saves the buffers to disk.
        /// </summary>
        void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus)
            {
                showApplicationAction();
            }
            else
            {
                hideApplicationAction();
            }
        }

        /// <summary>
        /// Mirrors focus handling: pausing saves the buffers, resuming tries an upload.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                hideApplicationAction();
            }
            else
            {
                showApplicationAction();
            }
        }

        void OnApplicationQuit()
        {
            hideApplicationAction();

            _destroyed = true;
            _condition.Set();
        }

        void OnDisable()
        {
            hideApplicationAction();
        }

        private void OnDestroy()
        {
            // Destroying the object saves the buffers and stops the SaveLogs thread, just as
            // quitting does.
            OnApplicationQuit();
        }

        void showApplicationAction()
        {
            Send();
        }

        void hideApplicationAction()
        {
            // Persisting is the only work done on hide; nothing is uploaded.
            SaveRequestQueueToFile();
        }

        /// <summary>
        /// Reads the whole saved file into requestQueue and leaves the file in place; a later save
        /// overwrites it.
        /// </summary>
        private void LoadRequestQueueFromFile()
        {
            try
            {
                string fullPath = System.IO.Path.Combine(Application.persistentDataPath, RequestQueueFileName);

                if (System.IO.File.Exists(fullPath))
                {
                    using (var fileStream = System.IO.File.Open(fullPath, FileMode.Open, FileAccess.Read))
                    {
                        var rawLogsArray = new byte[fileStream.Length];
                        fileStream.Read(rawLogsArray, 0, (int)(fileStream.Length));

                        // After Write the position sits at the end, so later PutRecord calls
                        // append behind the loaded lines.
                        requestQueue = new MemoryStream(rawLogsArray.Length);
                        requestQueue.Write(rawLogsArray, 0, rawLogsArray.Length);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("AWSKinesisFirehose.LoadRequestQueueFromFile : exception: " + e.ToString());
            }

            // Covers a missing file as well as a failed read, so requestQueue is never null once
            // this returns.
            if (requestQueue == null)
            {
                requestQueue = new MemoryStream();
            }

            requestQueueBack = new MemoryStream();
        }

        /// <summary>
        /// Overwrites the file each time, so it always holds the current content of both buffers.
        /// </summary>
        private void SaveRequestQueueToFile()
        {
            string fullPath = System.IO.Path.Combine(Application.persistentDataPath, RequestQueueFileName);

            try
            {
                using (FileStream fileStream = File.Open(fullPath, FileMode.Create, FileAccess.Write))
                {
                    // Main buffer first, then the back buffer, which keeps lines in the order they
                    // were added when the file is reloaded.
                    requestQueue.WriteTo(fileStream);
                    requestQueueBack.WriteTo(fileStream);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("AWSKinesisFirehose.SaveRequestQueueToFile : exception: " + e.ToString());
            }
        }

        /// <summary>
        /// Encodes the text as UTF-8 and adds a newline, so many calls build one newline-separated
        /// payload.
        /// </summary>
        public void PutRecord(string record) {
            var recordBytes = System.Text.Encoding.UTF8.GetBytes(record + '\n');

            // While idle, lines go to requestQueue and may start an upload; during an upload they
            // wait in requestQueueBack.
            if (isSending == false)
            {                
                // Example: with 1,023,950 bytes queued, a 100-byte line gives 1,024,050, which is
                // over 1,024,000, so it is dropped with a warning.
                if (requestQueue.Length + recordBytes.Length > MAX_BUFFER_SIZE)
                {
                    Debug.LogWarning("AWSKinesisFirehose.PutRecord : buffer overflow");
                    return;
                }

                requestQueue.Write(recordBytes, 0, recordBytes.Length);
                Send();
            }
            else
            {
                // During an upload both buffers count, because on failure the back buffer is
                // merged into requestQueue.
                if (requestQueue.Length + requestQueueBack.Length + recordBytes.Length > MAX_BUFFER_SIZE)
                {
                    Debug.LogWarning("AWSKinesisFirehose.PutRecord : buffer overflow");
                    return;
                }

                requestQueueBack.Write(recordBytes, 0, recordBytes.Length);
            }
        }

        /// <summary>
        /// Skips the one-minute throttle; calling it again while a forced send is pending does
        /// nothing.
        /// </summary>
        public void ForceSend()
        {
            if (forceNextSend)
            {
                return;
            }

            if (isSending)
            {
                // If nothing is waiting behind the current upload, no follow-up send is needed.
                if (requestQueueBack.Length > 0)
                {
                    if (RC.UI.SplashDevMenu.isLogDebugInfo)
                        Debug.Log("AWSKinesisFirehose.ForceSend : next send will be forced");

                    forceNextSend = true;
                }

                return;
            }

            if (requestQueue.Length > 0)
            {
                if (RC.UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AWSKinesisFirehose.ForceSend : force sending...");
                
                // Resetting to MinValue makes the interval check in Send pass.
                lastSendDate = System.DateTime.MinValue;

                Send();
            }
        }

        /// <summary>
        /// Does nothing while an upload is running, when the buffer is empty, or when less than
        /// SendTimeInterval has passed since the last completed upload.
        /// </summary>
        private void Send()
        {
            if (isSending)
            {
                return;
            }

            if (requestQueue.Length == 0)
            {
                return;
            }

            // Duration makes the gap absolute. Example: last upload at 12:00:00 and now 12:00:30
            // gives 30 seconds, which is under a minute, so the lines stay queued until a later
            // call.
            var timeSpan = (System.DateTime.UtcNow - lastSendDate).Duration();
            if (timeSpan < SendTimeInterval)
            {
                return;
            }

            isSending = true;

            // The whole buffer goes out as one Firehose record; it must not be written to until
            // the upload ends.
            var record = new Amazon.KinesisFirehose.Model.Record()
            {
                Data = requestQueue,
            };

            PutRecord(record, recordPut => OnPutRecordFinished(recordPut));
        }

        private void OnPutRecordFinished(Record successfulRecord)
        {
            // A null record means every attempt failed, so the lines stay in requestQueue and the
            // back buffer is added after them; on success the sent buffer is dropped.
            if (successfulRecord == null)
            {
                // Record was not sent, append the back buffer to the queue
                if (requestQueueBack.Length > 0)
                {
                    requestQueueBack.WriteTo(requestQueue);
                    requestQueueBack = new MemoryStream();
                }
            }
            else
            {
                // Record was sent, use back buffer as the queue
                requestQueue = requestQueueBack;
                requestQueueBack = new MemoryStream();                
            }

            isSending = false;
            // A send forced during the upload starts right away; otherwise the completion time
            // becomes the start of the next one-minute wait.
            if (forceNextSend)
            {
                forceNextSend = false;

                lastSendDate = System.DateTime.MinValue;

                Send();
            }
            else
            {
                lastSendDate = System.DateTime.UtcNow;
            }
        }

        private void PutRecord(Record record, Action<Record> onComplete)
        {
            if (RC.UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log(string.Format("AWSKinesisFirehose.PutRecord : putting record to Kinesis Firehose stream '{1}'.", record, _streamName));

            // One retry is allowed, so a record is tried at most twice before failure is reported.
            TryPutRecord(record, onComplete, 1);
        }

        /// <summary>
        /// Reports the same Record on success and null after the final failure; OnPutRecordFinished
        /// relies on that null to tell the two apart.
        /// </summary>
        private void TryPutRecord(Record record, Action<Record> onComplete, int retriesLeft)
        {
            PutRecordRequest putRecordRequest = new PutRecordRequest()
            {
                DeliveryStreamName = _streamName,
                Record = record,
            };

            _kinesisClient.PutRecordAsync(putRecordRequest,
                (responseObject) =>
                {
                    if (responseObject.Exception == null)
                    {
                        if (RC.UI.SplashDevMenu.isLogDebugInfo)
                            Debug.Log(string.Format("AWSKinesisFirehose.TryPutRecord : successfully put record with RecordId '{0}'.", responseObject.Response.RecordId));
                        onComplete(record);
                    }
                    else
                    {
                        Debug.LogWarning("AWSKinesisFirehose.TryPutRecord : " + responseObject.Exception.ToString());

                        // Example: the first call has retriesLeft 1, a failure retries with 0, and
                        // a second failure calls onComplete(null).
                        if (retriesLeft > 0)
                        {
                            if (RC.UI.SplashDevMenu.isLogDebugInfo)
                                Debug.Log("AWSKinesisFirehose.TryPutRecord : retrying");

                            TryPutRecord(record, onComplete, retriesLeft - 1);
                        }
                        else
                        {
                            onComplete(null);
                        }
                    }
            }, null);
        }

        /// <summary>
        /// Sends several records in one request; the callback receives only those that were
        /// accepted.
        /// </summary>
        private void PutRecordBatch(List<Record> records, Action<List<Record>> onComplete)
        {
            if (RC.UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log(string.Format("AWSKinesisFirehose.PutRecordBatch : Putting {0} records batch to Kinesis Firehose stream '{1}'.", records.Count, _streamName));

            TryPutRecordBatch(records, (new List<Record>()), onComplete, 1);
        }

        private void TryPutRecordBatch(List<Record> records, List<Record> successfulRecords, Action<List<Record>> onComplete, int retriesLeft)
        {
            var request = new PutRecordBatchRequest()
            {
                DeliveryStreamName = _streamName,
                Records = records,
            };

            _kinesisClient.PutRecordBatchAsync(request,
                (responseObject) =>
                {
                    if (responseObject.Exception == null)
                    {
                        // Used only for the debug log; the loop below decides each record by its
                        // response entry.
                        int successCount = request.Records.Count - responseObject.Response.FailedPutCount;
                        if (RC.UI.SplashDevMenu.isLogDebugInfo)
                            Debug.Log(string.Format("AWSKinesisFirehose.TryPutRecordBatch : Successfully put {0} records out of {1}",
                                                                                successCount, request.Records.Count));

                        PutRecordBatchResponse putRecordBatchResponse = responseObject.Response;
                        var failedRecords = new List<Record>();
                        for (int i = 0; i < putRecordBatchResponse.RequestResponses.Count; ++i)
                        {
                            Record requestRecord = request.Records[i];
                            PutRecordBatchResponseEntry responseEntry = putRecordBatchResponse.RequestResponses[i];
                            // An entry with an empty RecordId counts as failed; response entries
                            // match request records by index.
                            if (!responseEntry.RecordId.Equals(string.Empty))
                            {
                                successfulRecords.Add(requestRecord);
                            }
                            else
                            {
                                failedRecords.Add(requestRecord);
                                Debug.LogErrorFormat("AWSKinesisFirehose.TryPutRecordBatch : PutRecordBatch record failed, error code {0}, {1}", responseEntry.ErrorCode, responseEntry.ErrorMessage);
                            }
                        }

                        // Only the failed records are sent again, and successes from both attempts
                        // build up in the same list.
                        if (failedRecords.Count > 0 && retriesLeft > 0)
                        {
                            if (RC.UI.SplashDevMenu.isLogDebugInfo)
                                Debug.Log("AWSKinesisFirehose.TryPutRecordBatch : retrying");
                            TryPutRecordBatch(failedRecords, successfulRecords, onComplete, retriesLeft - 1);
                        }
                        else
                        {
                            onComplete(successfulRecords);
                        }
                    }
                    else
                    {
                        Debug.LogError("AWSKinesisFirehose.TryPutRecordBatch : " + responseObject.Exception.ToString());

                        if (retriesLeft > 0)
                        {
                            if (RC.UI.SplashDevMenu.isLogDebugInfo)
                                Debug.Log("AWSKinesisFirehose.TryPutRecordBatch : retrying");

                            TryPutRecordBatch(records, successfulRecords, onComplete, retriesLeft - 1);
                        }
                        else
                        {
                            onComplete(successfulRecords);
                        }
                    }
            }, null);
        }

        /// <summary>
        /// Joins the log level names, the stream, the credentials, the region, the local-log flag,
        /// the device id and the GameObject name. Session id is not part of it, so every session
        /// with the same settings shares the same file extension.
        /// </summary>
        protected static string GenerateConfigHash(AwsKinesisConfig config)
        {
            string hash = config.LogLevels.Aggregate(string.Empty, (current, logLevel) => current + logLevel.ToString());
            hash = hash + config.StreamName +
                    config.AccessKeyId +
                    config.SecretAccessKey +
                    config.Region +
                    config.WriteLocalLogs +
                    config.DeviceId +
                    config.GameObjectName;

            // The string hash code as hexadecimal, so it can serve as a file name part and
            // extension.
            return hash.GetHashCode().ToString("X");
        }

        /// <summary>
        /// Turns one Unity log entry into a serialized JSON line, queues it for SaveLogs and wakes
        /// that thread.
        /// </summary>
        protected void LogMessageThreadedHandle(string message, string stackTrace, LogType type)
        {
            lock (_messagesFilterLock)
            {
                // Log types not in the configured levels are ignored; the lock guards the filter
                // set.
                if (!_messagesFilter.Contains(type)) return;
            }

            // Every message this class logs starts with "AWSKinesisFirehose.", so this check stops
            // its own and the SDK's messages from being fed back into the logs.
            if (message.Contains("Amazon") || message.Contains("AWSK") || message.Contains("Kinesis"))
                return;

            var data = new Dictionary<string, object>();
            var globalData = new Dictionary<string, object>();
            var loggerData = new Dictionary<string, object>();


            // Newlines become spaces so each entry stays on one line in both the local and the
            // Kinesis files.
            loggerData.Add("Type", type.ToString().ToUpper().Replace("\n", " ").Replace(Environment.NewLine, " "));
            loggerData.Add("Time", DateTime.UtcNow.ToString("O").Replace("\n", " ").Replace(Environment.NewLine, " "));
            loggerData.Add("Message", message.Replace("\n", " ").Replace(Environment.NewLine, " "));
            loggerData.Add("Trace", stackTrace.Replace("\n", " ").Replace(Environment.NewLine, " "));

            data["event"] = "LogMessage";

            if (loggerData != null && loggerData.Count > 0)
            {
                data["params"] = loggerData;
            }

            // Global analytics parameters are added only when an Analytics instance exists and
            // returns a non-null set.
            if (RC.SDK.Analytics.Instance != null)
            {
                globalData = RC.SDK.Analytics.Instance.GetGlobalParameters();
                if (globalData != null)
                {
                    data["globals"] = globalData;
                }
            }

            message = "{" + MiniJSON.Json.Serialize(data) + "}, ";

            // Queue under the lock, then signal outside it; a single signal is enough, since
            // SaveLogs takes everything queued.
            lock (_messageQueueLock)
            {
                _messagesQueue.Enqueue(message);
            }

            _condition.Set();
        }

        /// <summary>
        /// The file path travels as the call state, so PutRecordCallbackHandler knows which file to
        /// delete; the callback runs on the main thread.
        /// </summary>
        protected void SendFile(MemoryStream stream, string fileName)
        {
            _kinesisClient.PutRecordAsync(_streamName, new Record() { Data = stream }, PutRecordCallbackHandler, new AsyncOptions() { ExecuteCallbackOnMainThread = true, State = fileName });
        }


        /// <summary>
        /// Uploads each top-level file in persistentDataPath whose extension matches this config,
        /// one record per file.
        /// </summary>
        protected void SendKinesisFiles()
        {
            string[] kinesisFiles = Directory.GetFiles(PERSISTENT_DATA_PATH, "*" + _kinesisFileExtension, SearchOption.TopDirectoryOnly);
            foreach (string fileFullPath in kinesisFiles)
            {
                byte[] binary;
                try
                {
                    binary = File.ReadAllBytes( fileFullPath );
                    // Empty files are deleted without being sent; files that cannot be read are
                    // logged and kept for a later run.
                    if (binary.Length == 0)
                    {
                        File.Delete(fileFullPath);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("AWSKinesisFirehose.SendKinesisFiles : Reading file exception: " + ex);
                    continue;
                }
                SendFile(new MemoryStream(binary), fileFullPath);
            }
        }

        /// <summary>
        /// A failed upload is only logged and the file stays on disk; a successful one deletes the
        /// file.
        /// </summary>
        protected void PutRecordCallbackHandler( AmazonServiceResult<PutRecordRequest, PutRecordResponse> responseObject )
        {
            if (responseObject.Exception != null)
            {
                Debug.LogError( string.Format("AWSKinesisFirehose.PutRecordCallbackHandler : {0} not sended {1}", responseObject.state, responseObject.Exception) );
                return;
            }

            var fileToDelete = (string)responseObject.state;
            if (RC.UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log( string.Format("AWSKinesisFirehose.PutRecordCallbackHandler : {0} successfully sended", fileToDelete) );

            try
            {
                // Errors while deleting are ignored, so that file may be uploaded again on the
                // next run.
                File.Delete(fileToDelete);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on the background thread that Create starts. It opens its output files first, then
        /// loops until _destroyed, writing each batch of queued lines.
        /// </summary>
        protected void SaveLogs( object obj )
        {
            var messages        = new List<string>();
            var saveLocal       = ((bool[])obj)[0];
            var saveKinesis     = ((bool[])obj)[1];

            FileStream localFileStream  = null;
            StreamWriter writer         = null;

            FileStream kinesisFileStream = null;

            if (saveLocal)
            {
                while (localFileStream == null)
                {
                    try
                    {
                        // FileMode.Create empties the local log each run; FileShare.Read lets
                        // other readers open it while it is written.
                        localFileStream = File.Open(Path.Combine(PERSISTENT_DATA_PATH, _localFileName), FileMode.Create, FileAccess.Write, FileShare.Read);
                    }
                    catch
                    {
                        // If opening fails, the thread waits for the next signal, a logged line or
                        // shutdown, and then tries again.
                        _condition.WaitOne();
                    }
                }

                while (writer == null)
                {
                    try
                    {
                        writer = new StreamWriter(localFileStream);
                    }
                    catch
                    {
                        _condition.WaitOne();
                    }
                }
            }

            if (saveKinesis)
            {
                while (kinesisFileStream == null)
                {
                    try
                    {
                        // Named by the current tick count plus the config extension, so each new
                        // file gets a distinct name that SendKinesisFiles can find.
                        kinesisFileStream = File.Open(Path.Combine(PERSISTENT_DATA_PATH, DateTime.UtcNow.Ticks + _kinesisFileExtension), FileMode.Create, FileAccess.Write, FileShare.Read);
                    }
                    catch
                    {
                        _condition.WaitOne();
                    }
                }
            }

            try
            {
                while (_destroyed == false)
                {
                    // Each wake-up handles whatever is queued; the _destroyed check after it lets
                    // a quit end the loop without writing.
                    _condition.WaitOne();

                    if (_destroyed)
                        break;

                    lock (_messageQueueLock)
                    {
                        // A signal may come with an empty queue, for example when a signal is set
                        // for a line already taken in an earlier batch.
                        if (_messagesQueue.Count == 0)
                            continue;

                        messages.AddRange(_messagesQueue);
                        _messagesQueue.Clear();
                    }

                    if (saveKinesis)
                    {
                        // Each Kinesis line is device id, tab, session id, tab, message, and a
                        // newline.
                        var rawLogsBytes = messages.Select(message => Encoding.UTF8.GetBytes(string.Format("{0}\t{1}\t{2}", _deviceId, _sessionId, message + '\n'))).ToList ();
                        foreach (var rawLogByte in rawLogsBytes)
                        {
                            // Rolls to a new file instead of passing the cap. Example: at
                            // 1,023,900 bytes a 200-byte line would reach 1,024,100, so the
                            // current file is closed and a new tick-named file is opened.
                            if (kinesisFileStream.Length + rawLogByte.Length > MAX_BUFFER_SIZE)
                            {
                                kinesisFileStream.Dispose();
                                kinesisFileStream = File.Open(Path.Combine(PERSISTENT_DATA_PATH, DateTime.UtcNow.Ticks + _kinesisFileExtension), FileMode.Create, FileAccess.Write, FileShare.Read);
                            }

                            kinesisFileStream.Write(rawLogByte, 0, rawLogByte.Length);
                            // Flushing after each line keeps the file complete on disk for a
                            // future SendKinesisFiles call, even if the process ends abruptly.
                            kinesisFileStream.Flush();
                        }
                    }

                    // The local file gets the bare messages, without the device and session
                    // prefix.
                    if (writer != null)
                    {
                        foreach (var message in messages)
                        {
                            writer.WriteLine(message);
                        }

                        writer.Flush();
                    }

                    messages.Clear();
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                // Closes whatever files were opened, whether the loop ended through _destroyed or
                // through an exception.
                try {
                    if (kinesisFileStream != null)
                    {
                        kinesisFileStream.Dispose();
                    }

                    if (writer != null)
                    {
                        writer.Dispose();
                        localFileStream.Dispose();
                    }

                }
                finally { }
            }
        }
    }
}
