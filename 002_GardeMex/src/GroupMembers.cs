using System;
using System.Collections.Generic;

namespace GardeMex
{
    /// <summary>
    /// The part a unit plays in a group; the mode is saved by name in the group configuration.
    /// </summary>
    public enum GroupMode
    {
        Single = 0,
        Slave,
        Master
    }

    /// <summary>
    /// A unit of a group, known by the serial number it sends in every group message.
    /// </summary>
    public class GroupMember
    {
        public string Name { get; set; }
        public string SerialNumber { get; set; }
    }

    /// <summary>
    /// A unit that drives the units in its list of slaves.
    /// </summary>
    public class GroupMaster : GroupMember
    {
        private List<SlaveTC> slaves = new List<SlaveTC>();

        public List<SlaveTC> Slaves
        {
            get { return slaves; }
        }
    }

    /// <summary>
    /// A unit driven by a master. On the master it holds what the slave last reported in its
    /// presence messages, which it sends every second.
    /// </summary>
    public class SlaveTC : GroupMember
    {
        /// <summary>
        /// A slave not heard from for this long is no longer present.
        /// </summary>
        public const int PresenceTimeoutSecs = 8;

        public GroupMaster Master { get; set; }
        public string IPAddress { get; set; }
        public DateTime LastSeenAt { get; set; }
        public bool LastIsPresent { get; set; }
        public bool RequestLock { get; set; }
        public bool IsLocked { get; set; }
        public DateTime LastLockedAt { get; set; }
        public bool IsChipPresent { get; set; }
        public SlaveStatus Status { get; set; }
        public string ChipBarcode { get; set; }
        public string LastError { get; set; }
        public DateTime ProtocolStartTime { get; set; }
        public DateTime ProtocolEndTime { get; set; }

        public bool IsPresent
        {
            get { return (DateTime.Now - LastSeenAt).TotalSeconds < PresenceTimeoutSecs; }
        }
    }
}
