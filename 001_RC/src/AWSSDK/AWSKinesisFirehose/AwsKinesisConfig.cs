using UnityEngine;
using Amazon;

namespace AWSSDK.AWSKinesisFirehose {
  /// <summary>
  /// Settings for sending log records to a Kinesis Firehose stream.
  /// </summary>
  public class AwsKinesisConfig {
    public string StreamName { get; set; }
    public string AccessKeyId { get; set; }
    public string SecretAccessKey { get; set; }
    public RegionEndpoint Region { get; set; }
    public bool WriteLocalLogs { get; set; }
    public bool WriteKinesisLogs { get; set; }

    public string SessionId { get; set; }
    public string DeviceId { get; set; }
    public string GameObjectName { get; set; }

    public LogType[] LogLevels { get; set; }


    /// <summary>
    /// Settings are given by the object initializer; no log level is kept unless one is set.
    /// </summary>
    public AwsKinesisConfig() {
      LogLevels = new LogType[0];
    }

    /// <summary>
    /// Copy constructor. WriteKinesisLogs is copied as well. LogLevels shares the same
    /// array instance.
    /// </summary>
    public AwsKinesisConfig(AwsKinesisConfig config) {
      this.StreamName = config.StreamName;
      this.AccessKeyId = config.AccessKeyId;
      this.SecretAccessKey = config.SecretAccessKey;
      this.Region = config.Region;
      this.WriteLocalLogs = config.WriteLocalLogs;
      this.WriteKinesisLogs = config.WriteKinesisLogs;
      SessionId = config.SessionId;
      DeviceId = config.DeviceId;
      GameObjectName = config.GameObjectName;
      LogLevels = config.LogLevels;
    }
  }
}
