// Stand-in for the AWS SDK for Unity core (Amazon.RegionEndpoint, Amazon.UnityInitializer), written for this project's build.
using UnityEngine;

namespace Amazon
{
    public sealed class RegionEndpoint
    {
        public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1", "US East (Virginia)");

        private RegionEndpoint(string systemName, string displayName)
        {
            SystemName = systemName;
            DisplayName = displayName;
        }

        public string SystemName { get; private set; }
        public string DisplayName { get; private set; }

        public override string ToString()
        {
            return DisplayName + " (" + SystemName + ")";
        }
    }

    /// <summary>The SDK's main-thread helper component; here it only marks that the SDK was attached.</summary>
    public class UnityInitializer : MonoBehaviour
    {
        private static UnityInitializer instance;

        public static UnityInitializer Instance
        {
            get { return instance; }
        }

        public static void AttachToGameObject(GameObject gameObject)
        {
            instance = gameObject.AddComponent<UnityInitializer>();
        }
    }
}
