// Stand-in for the AWS SDK's Kinesis Firehose request and response model (Amazon.KinesisFirehose.Model).
using System.Collections.Generic;
using System.IO;
using Amazon.Runtime;

namespace Amazon.KinesisFirehose.Model
{
    public class Record
    {
        public MemoryStream Data { get; set; }
    }

    public class PutRecordRequest : AmazonWebServiceRequest
    {
        public string DeliveryStreamName { get; set; }
        public Record Record { get; set; }
    }

    public class PutRecordResponse : AmazonWebServiceResponse
    {
        public string RecordId { get; set; }
    }

    public class PutRecordBatchRequest : AmazonWebServiceRequest
    {
        public string DeliveryStreamName { get; set; }
        public List<Record> Records { get; set; }
    }

    public class PutRecordBatchResponse : AmazonWebServiceResponse
    {
        public int FailedPutCount { get; set; }
        public List<PutRecordBatchResponseEntry> RequestResponses { get; set; }
    }

    public class PutRecordBatchResponseEntry
    {
        public string RecordId { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
