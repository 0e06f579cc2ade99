using System.Collections.Generic;
using RC;
using RC.SDK;
using RC.UI;
using UnityEngine;

namespace RCTesting
{
	public class RC_WWWTesting : MonoBehaviour
	{
        /// <summary>
        /// Every request made in Start goes to this single endpoint.
        /// </summary>
        public const string VERIFICATION_SERVER = "https://verify.example/ios";
				
		void Start ()
		{
            // Sent unchanged as the "receipt" form value; nothing here parses or checks it.
            string encodedHexReceipt = "ewoJInNpZ25hdHVyZSIgPSAiQXBLd0Y2QjNZNzBJVStNZlhDekE1aU1ZZ1BJdnF6Sy96Y3NvL3hEOXJvWE9DN3E0YWFqbjRpb1p6dUpGZmY5ZzI0dlpUcDZ2MWRsWEV2RXRoMHFkMEFPaXFZOU1OOG1UYnVnVVBhZUlIUG1ZMnAwVHJ1Sys5WFZ1ckc3bVpQcjJYN3R2OElqc2E3UmhCNVAxak42K3hoYTlIVVRSLzJjTHBlQ2ZuZHc3L3ZQMkFBQURWekNDQTFNd2dnSTdvQU1DQVFJQ0NCdXA0K1BBaG0vTE1BMEdDU3FHU0liM0RRRUJCUVVBTUg4eEN6QUpCZ05WQkFZVEFsVlRNUk13RVFZRFZRUUtEQXBCY0hCc1pTQkpibU11TVNZd0pBWURWUVFMREIxQmNIQnNaU0JEWlhKMGFXWnBZMkYwYVc5dUlFRjFkR2h2Y21sMGVURXpNREVHQTFVRUF3d3FRWEJ3YkdVZ2FWUjFibVZ6SUZOMGIzSmxJRU5sY25ScFptbGpZWFJwYjI0Z1FYVjBhRzl5YVhSNU1CNFhEVEUwTURZd056QXdNREl5TVZvWERURTJNRFV4T0RFNE16RXpNRm93WkRFak1DRUdBMVVFQXd3YVVIVnlZMmhoYzJWU1pXTmxhWEIwUTJWeWRHbG1hV05oZEdVeEd6QVpCZ05WQkFzTUVrRndjR3hsSUdsVWRXNWxjeUJUZEc5eVpURVRNQkVHQTFVRUNnd0tRWEJ3YkdVZ1NXNWpMakVMTUFrR0ExVUVCaE1DVlZNd2daOHdEUVlKS29aSWh2Y05BUUVCQlFBRGdZMEFNSUdKQW9HQkFNbVRFdUxnamltTHdSSnh5MW9FZjBlc1VORFZFSWU2d0Rzbm5hbDE0aE5CdDF2MTk1WDZuOTNZTzdnaTNvclBTdXg5RDU1NFNrTXArU2F5Zzg0bFRjMzYyVXRtWUxwV25iMzRucXlHeDlLQlZUeTVPR1Y0bGpFMU93QytvVG5STStRTFJDbWVOeE1iUFpoUzQ3VCtlWnRERWhWQjl1c2szK0pNMkNvZ2Z3bzdBZ01CQUFHamNqQndNQjBHQTFVZERnUVdCQlNKYUVlTnVxOURmNlpmTjY4RmUrSTJ1MjJzc0RBTUJnTlZIUk1CQWY4RUFqQUFNQjhHQTFVZEl3UVlNQmFBRkRZZDZPS2RndElCR0xVeWF3N1hRd3VSV0VNNk1BNEdBMVVkRHdFQi93UUVBd0lIZ0RBUUJnb3Foa2lHOTJOa0JnVUJCQUlGQURBTkJna3Foa2lHOXcwQkFRVUZBQU9DQVFFQWVhSlYyVTUxcnhmY3FBQWU1QzIvZkVXOEtVbDRpTzRsTXV0YTdONlh6UDFwWkl6MU5ra0N0SUl3ZXlOajVVUllISytIalJLU1U5UkxndU5sMG5rZnhxT2JpTWNrd1J1ZEtTcTY5Tkluclp5Q0Q2NlI0Szc3bmI5bE1UQUJTU1lsc0t0OG9OdGxoZ1IvMWtqU1NSUWNIa3RzRGNTaVFHS01ka1NscDRBeVhmN3ZuSFBCZTR5Q3dZVjJQcFNOMDRrYm9pSjNwQmx4c0d3Vi9abEwyNk0ydWVZSEtZQ3VYaGRxRnd4VmdtNTJoM29lSk9PdC92WTRFY1FxN2VxSG02bTAzWjliN1BSellNMktHWEhEbU9Nazd2RHBlTVZsTERQU0dZejErVTNzRHhKemViU3BiYUptVDdpbXpVS2ZnZ0VZN3h4ZjRjemZIMHlqNXdOelNHVE92UT09IjsKCSJwdXJjaGFzZS1pbmZvIiA9ICJld29KSW05eWFXZHBibUZzTFhCMWNtTm9ZWE5sTFdSaGRHVXRjSE4wSWlBOUlDSXlNREUyTFRBekxUTXdJREF6T2pVeE9qUTRJRUZ0WlhKcFkyRXZURzl6WDBGdVoyVnNaWE1pT3dvSkluVnVhWEYxWlMxcFpHVnVkR2xtYVdWeUlpQTlJQ0l4TWpkalpUVmpOekZrWmpJMk1UVXhOemxpTm1FM01UYzJOamcwT0dGbU16a3lNamt3WVdObElqc0tDU0p2Y21sbmFXNWhiQzEwY21GdWMyRmpkR2x2YmkxcFpDSWdQU0FpTVRBd01EQXdNREl3TWpNNU1URXpPU0k3Q2draVluWnljeUlnUFNBaU1DSTdDZ2tpZEhKaGJuTmhZM1JwYjI0dGFXUWlJRDBnSWpFd01EQXdNREF5TURJM01UTTBOVFlpT3dvSkluRjFZVzUwYVhSNUlpQTlJQ0l4SWpzS0NTSnZjbWxuYVc1aGJDMXdkWEpqYUdGelpTMWtZWFJsTFcxeklpQTlJQ0l4TkRVNU16TTFNVEE0TURBd0lqc0tDU0oxYm1seGRXVXRkbVZ1Wkc5eUxXbGtaVzUwYVdacFpYSWlJRDBnSWpoQk5FWTRRMEl5TFVaRk9ESXRORFl6UmkxQk1EaEVMVEV6UkRFMlFqTXlNVGc1TmlJN0Nna2ljSEp2WkhWamRDMXBaQ0lnUFNBaVkyOXRMbTF2WW1seVlYUmxMbkp2ZG1WeVkzSmhablF1ZEdsbGNqZ2lPd29KSW1sMFpXMHRhV1FpSUQwZ0lqRXdPVFUyTVRNNU1qUWlPd29KSW1KcFpDSWdQU0FpWTI5dExtMXZZbWx5WVhSbExuSnZkbVZ5WTNKaFpuUWlPd29KSW5CMWNtTm9ZWE5sTFdSaGRHVXRiWE1pSUQwZ0lqRTBOVGswTWpFek56TXdNREFpT3dvSkluQjFjbU5vWVhObExXUmhkR1VpSUQwZ0lqSXdNVFl0TURNdE16RWdNVEE2TkRrNk16TWdSWFJqTDBkTlZDSTdDZ2tpY0hWeVkyaGhjMlV0WkdGMFpTMXdjM1FpSUQwZ0lqSXdNVFl0TURNdE16RWdNRE02TkRrNk16TWdRVzFsY21sallTOU1iM05mUVc1blpXeGxjeUk3Q2draWIzSnBaMmx1WVd3dGNIVnlZMmhoYzJVdFpHRjBaU0lnUFNBaU1qQXhOaTB3TXkwek1DQXhNRG8xTVRvME9DQkZkR012UjAxVUlqc0tmUT09IjsKCSJlbnZpcm9ubWVudCIgPSAiU2FuZGJveCI7CgkicG9kIiA9ICIxMDAiOwoJInNpZ25pbmctc3RhdHVzIiA9ICIwIjsKfQ==";
            // Goes into specialData rather than into the POST parameters.
            string transactionID = "1000000202713456";
            
            // The bound is inclusive, so i runs from 0 to 100 and 101 requests are created within
            // the one Start call.
            for (int i = 0; i <= 100; i++)
            {
                if (SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log ("RC_WWWTesting.Start : RC MobInAppService: ValidateInApp " + encodedHexReceipt);
                }
                
                // New dictionaries on each pass give every request its own parameter objects,
                // though their contents are identical.
                Dictionary<string, string> positiveParams = new Dictionary<string, string>
                {
                    {
                        "mode",
                        "sandbox"
                    },
                    {
                        "receipt",
                        encodedHexReceipt
                    },
                };
                
                // The key is the enum member name of
                // MobInAppService.ReceiptKeywords.transaction_id, produced by ToString.
                Dictionary<string, string> specialData = new Dictionary<string, string>
                {
                    {
                        MobInAppService.ReceiptKeywords.transaction_id.ToString(),
                        transactionID
                    }
                };
                
                var w = WWWManager.Instance.NewPOSTRequest(VERIFICATION_SERVER, positiveParams, specialData);
                // Handlers are attached separately to each of the 101 requests.
                w.WWWResponse += new WWWPost.WWWPostDelegate(wwwResponceAction);
                w.WWWResponseWithError += new WWWPost.WWWPostDelegate(wwwResponceErrorAction);
            }
        }
        
        private void wwwResponceAction(WWWPost post, WWW www, Dictionary<string, string> specialData)
        {
            // Detaching stops this handler from running again for this request; the other requests
            // keep their own subscriptions.
            post.WWWResponse -= new WWWPost.WWWPostDelegate(wwwResponceAction);
            
            // Called once for each successful response, whatever its content.
            IntegrationTest.Pass();
        }
        
        private void wwwResponceErrorAction(WWWPost post, WWW www, Dictionary<string, string> specialData)
        {
            post.WWWResponseWithError -= new WWWPost.WWWPostDelegate(wwwResponceErrorAction);
            
            IntegrationTest.Fail("Test fail with error: " + www.error);
        }
	}
}
