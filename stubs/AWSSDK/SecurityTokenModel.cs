// Stand-in for the AWS SDK's Security Token Service credentials (Amazon.SecurityToken.Model.Credentials).
using Amazon.Runtime;

namespace Amazon.SecurityToken.Model
{
    public class Credentials : AWSCredentials
    {
        public string AccessKeyId { get; set; }
        public string SecretAccessKey { get; set; }
    }
}
