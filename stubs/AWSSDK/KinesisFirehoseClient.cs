// Stand-in for the AWS SDK's Kinesis Firehose client: the service cannot be reached, so each delivery stream is a
// file in the data folder that records are appended to, and the client answers on a later frame with a record id.
using System;
using System.Collections.Generic;
using System.IO;
using Amazon.KinesisFirehose.Model;
using Amazon.Runtime;
using StandIns;
using UnityEngine;

namespace Amazon.KinesisFirehose
{
    public interface IAmazonKinesisFirehose
    {
        void PutRecordAsync(PutRecordRequest request, AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback, AsyncOptions options = null);

        void PutRecordAsync(string deliveryStreamName, Record record, AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback, AsyncOptions options = null);

        void PutRecordBatchAsync(PutRecordBatchRequest request, AmazonServiceCallback<PutRecordBatchRequest, PutRecordBatchResponse> callback, AsyncOptions options = null);
    }

    public class AmazonKinesisFirehoseClient : IAmazonKinesisFirehose
    {
        private readonly AWSCredentials credentials;
        private readonly RegionEndpoint region;

        /// <summary>
        /// Credentials and region are stored but never read here. The SDK's client uses them to
        /// sign each call and send it to the region's endpoint.
        /// </summary>
        public AmazonKinesisFirehoseClient(AWSCredentials credentials, RegionEndpoint region)
        {
            this.credentials = credentials;
            this.region = region;
        }

        /// <summary>The file that stands for a delivery stream: Firehose_&lt;stream&gt;.records in the data folder.</summary>
        public static string StreamFilePath(string deliveryStreamName)
        {
            return Path.Combine(Application.persistentDataPath, "Firehose_" + deliveryStreamName + ".records");
        }

        public void PutRecordAsync(PutRecordRequest request, AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback, AsyncOptions options = null)
        {
            PutRecordResponse response = null;
            Exception error = null;
            try
            {
                response = new PutRecordResponse { RecordId = Append(request.DeliveryStreamName, request.Record) };
            }
            catch (Exception e)
            {
                error = e;
            }
            var result = new AmazonServiceResult<PutRecordRequest, PutRecordResponse>(request, response, error, options != null ? options.State : null);
            if (callback != null)
            {
                // ExecuteCallbackOnMainThread is ignored; the callback is always posted to
                // LaterCalls.
                LaterCalls.Post(() => callback(result));
            }
        }

        public void PutRecordAsync(string deliveryStreamName, Record record, AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback, AsyncOptions options = null)
        {
            PutRecordAsync(new PutRecordRequest { DeliveryStreamName = deliveryStreamName, Record = record }, callback, options);
        }

        public void PutRecordBatchAsync(PutRecordBatchRequest request, AmazonServiceCallback<PutRecordBatchRequest, PutRecordBatchResponse> callback, AsyncOptions options = null)
        {
            var response = new PutRecordBatchResponse { RequestResponses = new List<PutRecordBatchResponseEntry>() };
            foreach (Record record in request.Records)
            {
                var entry = new PutRecordBatchResponseEntry();
                try
                {
                    entry.RecordId = Append(request.DeliveryStreamName, record);
                }
                catch (Exception e)
                {
                    // A rejected entry has an empty id and says why.
                    entry.RecordId = string.Empty;
                    entry.ErrorCode = e.GetType().Name;
                    entry.ErrorMessage = e.Message;
                    response.FailedPutCount++;
                }
                response.RequestResponses.Add(entry);
            }
            var result = new AmazonServiceResult<PutRecordBatchRequest, PutRecordBatchResponse>(request, response, null, options != null ? options.State : null);
            if (callback != null)
            {
                LaterCalls.Post(() => callback(result));
            }
        }

        /// <summary>Appends the whole of the record's data to the stream's file and returns a new record id.</summary>
        private string Append(string deliveryStreamName, Record record)
        {
            if (string.IsNullOrEmpty(deliveryStreamName))
            {
                throw new ArgumentException("DeliveryStreamName is required.");
            }
            byte[] data = record.Data.ToArray();
            using (var file = new FileStream(StreamFilePath(deliveryStreamName), FileMode.Append, FileAccess.Write, FileShare.Read))
            {
                file.Write(data, 0, data.Length);
            }
            return Guid.NewGuid().ToString("N");
        }
    }
}
