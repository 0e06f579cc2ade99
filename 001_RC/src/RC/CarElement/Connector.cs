/*
 * Tracks the FixedJoint2D joints that link one part's rigidbody to neighbouring parts, and decides
 * whether two parts may be joined. ConnectPart creates a joint on thisPart's object and records it
 * in both connectors' lists. CanConnectParts and IsNearParts can therefore find an existing link
 * from either side. The static PartWasBroken and JointWasBroken actions start as empty lambdas, so
 * they can be invoked without a null check.
 */
namespace RC.CarElement
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    public class Connector
    {
        [SerializeField]
        private Rigidbody2D partRigidbody;

        /// <summary>
        /// Holds the joints this part created plus those other parts created toward it. It is
        /// filled at runtime and is not serialized. Destroyed joints stay in the list and then
        /// compare equal to null.
        /// </summary>
        private List<FixedJoint2D> partJoints = new List<FixedJoint2D>();

        public Rigidbody2D PartRigidbody
        {
            get { return partRigidbody; }
        }

        public List<FixedJoint2D> PartJoints
        {
            get
            {
                return partJoints;
            }
        }

        public static Action<Part> PartWasBroken = (Part part) => { };

        public static Action<Part> JointWasBroken = (Part part) => { };

        /// <summary>
        /// Adding the same joint twice is ignored.
        /// </summary>
        public void AddJoint(FixedJoint2D joint)
        {
            if (!partJoints.Contains(joint))
            {
                partJoints.Add(joint);
            }
        }

        /// <summary>
        /// Checks only the connector flags, not positions or existing joints. It is true when any
        /// opposing pair matches; for example, this part has Left and the other part has Right.
        /// </summary>
        public bool IsNearSideParts(Part thisPart, Part otherPart)
        {
            if ((thisPart.Properties.Connectors.Left && otherPart.Properties.Connectors.Right) ||
                (thisPart.Properties.Connectors.Bottom && otherPart.Properties.Connectors.Top) ||
                (thisPart.Properties.Connectors.Right && otherPart.Properties.Connectors.Left) ||
                (thisPart.Properties.Connectors.Top && otherPart.Properties.Connectors.Bottom)
                )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same flag test as IsNearSideParts, but also requires a joint linking the two
        /// rigidbodies, created by either part. Entries that were destroyed or have no connected
        /// body are skipped.
        /// </summary>
        public bool IsNearParts(Part thisPart, Part otherPart)
        {
            if ((thisPart.Properties.Connectors.Left && otherPart.Properties.Connectors.Right) ||
                (thisPart.Properties.Connectors.Bottom && otherPart.Properties.Connectors.Top) ||
                (thisPart.Properties.Connectors.Right && otherPart.Properties.Connectors.Left) ||
                (thisPart.Properties.Connectors.Top && otherPart.Properties.Connectors.Bottom)
                )
            {
                foreach (var item in partJoints)
                {
                    if (item == null || item.connectedBody == null || otherPart == null || otherPart.Connector == null || otherPart.Connector.PartRigidbody == null)
                        continue;

                    if (item.connectedBody == otherPart.Connector.PartRigidbody)
                    {
                        return true;
                    }
                }

                foreach (var item in otherPart.Connector.PartJoints)
                {
                    if (item == null || item.connectedBody == null || partRigidbody == null)
                        continue;

                    if (item.connectedBody == partRigidbody)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True only when the requested side on this part and the opposite side on the other part
        /// both have connectors, and no joint yet links the two bodies in either direction. For
        /// example, side Left needs this part's Left and the other part's Right.
        /// </summary>
        public bool CanConnectParts(Part thisPart, Part otherPart, PartProperties.PartConnectorSide side)
        {
            if ((side == PartProperties.PartConnectorSide.Left && thisPart.Properties.Connectors.Left && otherPart.Properties.Connectors.Right) ||
                (side == PartProperties.PartConnectorSide.Bottom && thisPart.Properties.Connectors.Bottom && otherPart.Properties.Connectors.Top) ||
                (side == PartProperties.PartConnectorSide.Right && thisPart.Properties.Connectors.Right && otherPart.Properties.Connectors.Left) ||
                (side == PartProperties.PartConnectorSide.Top && thisPart.Properties.Connectors.Top && otherPart.Properties.Connectors.Bottom)
                )
            {

                foreach (var item in partJoints)
                {

                    if (item != null && item.connectedBody == otherPart.Connector.PartRigidbody)
                    {
                        return false;
                    }
                }

                foreach (var item in otherPart.Connector.PartJoints)
                {

                    if (item != null && item.connectedBody == partRigidbody)
                    {

                        return false;
                    }
                }
            }
            else
            {

                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the joint on thisPart's object, aimed at otherPart's rigidbody, and lists it in
        /// both connectors. A later CanConnectParts for this pair, in either order, then returns
        /// false.
        /// </summary>
        public void ConnectPart(Part thisPart, Part otherPart)
        {
            var joint = thisPart.gameObject.AddComponent<FixedJoint2D>();

            joint.autoConfigureConnectedAnchor = true;
            joint.frequency = RoverBuilder.Instance.JointStiffness;
            joint.dampingRatio = 1;
            // The break force is the sum of both parts' BreakForce values times 100, so values of
            // 3 and 5 give 800.
            joint.breakForce = (thisPart.Properties.BreakForce + otherPart.Properties.BreakForce) * 100;
            joint.connectedBody = otherPart.Connector.PartRigidbody;
            partJoints.Add(joint);

            otherPart.Connector.AddJoint(joint);
        }

        /// <summary>
        /// Destroys every live joint in the list, including joints that other parts created and
        /// added here. Entries that are already null or have no connected body are skipped. Destroy
        /// takes effect at the end of the frame, and the list keeps the references.
        /// </summary>
        public void DestroyAllJoints()
        {
            foreach (var item in partJoints)
            {
                if (item == null || item.connectedBody == null)
                    continue;

                UnityEngine.Object.Destroy(item);
            }
        }
    }
}
