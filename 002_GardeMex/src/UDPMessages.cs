/*
 * Builds and parses the text of the messages that units in a group exchange. Each message class
 * holds its fields, renders them through Content with UDPMessagePrefixes.Compose, and rebuilds
 * itself from text with a static Parse that calls UDPMessagePrefixes.Fields. GetType maps a text's
 * prefix to the class whose Parse reads it. The three response classes are built from the request
 * they answer and copy its RequesterAddress, so a reply names the unit that asked. Booleans, times
 * and enums pass through Format, ParseDateTime and Enum.Parse, so both ends read them the same
 * way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GardeMex
{
    /// <summary>
    /// The text of a group message is its type prefix followed by its fields, all separated by
    /// '|'. Each field is percent-encoded, so the text stays ASCII whatever a field holds; a lone
    /// "%" stands for a null field. Addresses are the units' serial numbers.
    /// </summary>
    public static class UDPMessagePrefixes
    {
        /// <summary>
        /// Each prefix is the first field of its message and a key of the types table. Fields
        /// compares prefixes exactly and with case, so "presence" is not a Presence message.
        /// </summary>
        public const string DiscoveryRequest = "DISCOVERY_REQUEST";
        public const string DiscoveryResponse = "DISCOVERY_RESPONSE";
        public const string Presence = "PRESENCE";
        public const string Execute = "EXECUTE";
        public const string ExecuteAck = "EXECUTE_ACK";
        public const string LockRequest = "LOCK_REQUEST";
        public const string LockRelease = "LOCK_RELEASE";
        public const string LockReleased = "LOCK_RELEASED";
        public const string LockAcquired = "LOCK_ACQUIRED";

        /// <summary>
        /// A field can never hold a raw separator, because Compose escapes every field. That lets
        /// Fields split on this character alone.
        /// </summary>
        private const char Separator = '|';
        /// <summary>
        /// This marker cannot clash with a field whose text is "%", because escaping turns that
        /// field into "%25".
        /// </summary>
        private const string NullField = "%";

        /// <summary>
        /// GetType uses this table to map a prefix to the class whose static Parse reads that
        /// message.
        /// </summary>
        private static Dictionary<string, Type> types = new Dictionary<string, Type>
        {
            { DiscoveryRequest, typeof(UDPDiscoveryRequestMessage) },
            { DiscoveryResponse, typeof(UDPDiscoveryResponseMessage) },
            { Presence, typeof(UDPPresenceMessage) },
            { Execute, typeof(UDPExecuteMessage) },
            { ExecuteAck, typeof(UDPExecuteAckMessage) },
            { LockRequest, typeof(UDPLockRequestMessage) },
            { LockRelease, typeof(UDPLockReleaseMessage) },
            { LockReleased, typeof(UDPLockReleasedMessage) },
            { LockAcquired, typeof(UDPLockAcquiredMessage) }
        };

        /// <summary>
        /// The message type named by the prefix of the text, or null for any other text.
        /// </summary>
        public static Type GetType(string message)
        {
            // For "PRESENCE|A|..." this gives 8, so the lookup uses "PRESENCE". With no separator,
            // the whole text is looked up, as for a bare prefix.
            int end = message.IndexOf(Separator);
            Type type;
            // TryGetValue sets type to null when no key matches, so unknown text returns null
            // rather than throwing.
            types.TryGetValue(end < 0 ? message : message.Substring(0, end), out type);
            return type;
        }

        /// <summary>
        /// The prefix is written as it is and each field is escaped. For example, prefix "X" with
        /// fields "a|b", null and "" gives "X|a%7Cb|%|".
        /// </summary>
        internal static string Compose(string prefix, params string[] fields)
        {
            string[] parts = new string[fields.Length + 1];
            parts[0] = prefix;
            for (int i = 0; i < fields.Length; i++)
            {
                // EscapeDataString turns '|' into "%7C" and '%' into "%25", so only a null field
                // is written as a bare "%". An empty string stays empty.
                parts[i + 1] = fields[i] == null ? NullField : Uri.EscapeDataString(fields[i]);
            }
            return String.Join(Separator.ToString(), parts);
        }

        /// <summary>
        /// The decoded fields of a message of the given prefix; throws FormatException for another
        /// message or fewer than count fields.
        /// </summary>
        internal static string[] Fields(string message, string prefix, int count)
        {
            // Splitting is safe because no escaped field holds '|'. An empty message gives one
            // empty part, which fails the prefix check below.
            string[] parts = message.Split(Separator);
            // For example, "EXECUTE_ACK|A" with count 2 has one field, fewer than 2, so it throws.
            if (parts[0] != prefix || parts.Length - 1 < count)
            {
                throw new FormatException("Not a " + prefix + " message: " + message);
            }
            // Every field after the prefix is decoded, including any beyond count.
            // UDPExecuteMessage.Parse relies on this to read its arguments.
            string[] fields = new string[parts.Length - 1];
            for (int i = 0; i < fields.Length; i++)
            {
                // The bare marker becomes null, and every other part is unescaped, which reverses
                // Compose. So "%25" reads back as "%" and an empty part as "".
                fields[i] = parts[i + 1] == NullField ? null : Uri.UnescapeDataString(parts[i + 1]);
            }
            return fields;
        }

        /// <summary>
        /// Parsers read only "1" as true, so any other text reads as false.
        /// </summary>
        internal static string Format(bool value)
        {
            return value ? "1" : "0";
        }

        internal static string Format(DateTime value)
        {
            // Only the tick count is sent. DateTime.MinValue becomes "0", and the Kind of the
            // value is not carried.
            return value.Ticks.ToString(CultureInfo.InvariantCulture);
        }

        internal static DateTime ParseDateTime(string field)
        {
            // long.Parse throws FormatException on non-numeric text. The DateTime constructor
            // throws ArgumentOutOfRangeException for ticks outside its range. The result has
            // DateTimeKind.Unspecified.
            return new DateTime(long.Parse(field, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// This is the base for messages a unit sends on its own initiative; the sender's address is
    /// their first field.
    /// </summary>
    public abstract class UDPRequestMessage
    {
        /// <summary>
        /// Set only by the derived constructors, from a value given by the caller or from a parsed
        /// field.
        /// </summary>
        public string RequesterAddress { get; protected set; }

        /// <summary>
        /// The complete text, prefix included, which the class's own Parse turns back into an equal
        /// message.
        /// </summary>
        public abstract string Content { get; }
    }

    /// <summary>
    /// This is the base for replies. RequesterAddress is copied from the request being answered,
    /// and ResponderAddress names the unit that answers.
    /// </summary>
    public abstract class UDPResponseMessage
    {
        public string RequesterAddress { get; protected set; }
        public string ResponderAddress { get; protected set; }

        public abstract string Content { get; }
    }

    /// <summary>
    /// Asks every other unit to answer with its serial number, name and group mode.
    /// </summary>
    public class UDPDiscoveryRequestMessage : UDPRequestMessage
    {
        public UDPDiscoveryRequestMessage(string requesterAddress)
        {
            RequesterAddress = requesterAddress;
        }

        public override string Content
        {
            // Gives "DISCOVERY_REQUEST|" followed by the escaped address.
            get { return UDPMessagePrefixes.Compose(UDPMessagePrefixes.DiscoveryRequest, RequesterAddress); }
        }

        public static UDPDiscoveryRequestMessage Parse(string message)
        {
            string[] f = UDPMessagePrefixes.Fields(message, UDPMessagePrefixes.DiscoveryRequest, 1);
            return new UDPDiscoveryRequestMessage(f[0]);
        }
    }

    public class UDPDiscoveryResponseMessage : UDPResponseMessage
    {
        public string SerialNumber { get; private set; }
        public string NetworkName { get; private set; }
        public GroupMode Mode { get; private set; }

        /// <summary>
        /// Taking the request ensures the reply carries the asker's address. The private
        /// constructor serves Parse, which has only the text and no request object.
        /// </summary>
        public UDPDiscoveryResponseMessage(UDPDiscoveryRequestMessage request, string responderAddress, string serialNumber, string networkName, GroupMode mode)
            : this(request.RequesterAddress, responderAddress, serialNumber, networkName, mode)
        {
        }

        private UDPDiscoveryResponseMessage(string requesterAddress, string responderAddress, string serialNumber, string networkName, GroupMode mode)
        {
            RequesterAddress = requesterAddress;
            ResponderAddress = responderAddress;
            SerialNumber = serialNumber;
            NetworkName = networkName;
            Mode = mode;
        }

        public override string Content
        {
            // The field order here must match the indices f[0] to f[4] in Parse. Mode is sent by
            // its enum name.
            get { return UDPMessagePrefixes.Compose(UDPMessagePrefixes.DiscoveryResponse, RequesterAddress, ResponderAddress, SerialNumber, NetworkName, Mode.ToString()); }
        }

        public static UDPDiscoveryResponseMessage Parse(string message)
        {
            string[] f = UDPMessagePrefixes.Fields(message, UDPMessagePrefixes.DiscoveryResponse, 5);
            // Enum.Parse matches the name with case. An unknown name throws ArgumentException
            // rather than FormatException.
            return new UDPDiscoveryResponseMessage(f[0], f[1], f[2], f[3], (GroupMode)Enum.Parse(typeof(GroupMode), f[4]));
        }
    }

    public class UDPDiscoveryResponseMessageArgs : EventArgs
    {
        public UDPDiscoveryResponseMessage Message { get; private set; }

        public UDPDiscoveryResponseMessageArgs(UDPDiscoveryResponseMessage message)
        {
            Message = message;
        }
    }

    /// <summary>
    /// Sent every second by a slave: what its master shows about it. The protocol times are sent
    /// while a protocol runs.
    /// </summary>
    public class UDPPresenceMessage : UDPRequestMessage
    {
        public string NetworkName { get; private set; }
        public bool IsChipPresent { get; private set; }
        public SlaveStatus Status { get; private set; }
        public string ChipBarcode { get; private set; }
        public string LastError { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }

        /// <summary>
        /// Without a running protocol, both times are DateTime.MinValue and are sent as "0".
        /// </summary>
        public UDPPresenceMessage(string requesterAddress, string networkName, bool isChipPresent, SlaveStatus status, string chipBarcode, string lastError)
            : this(requesterAddress, networkName, isChipPresent, status, chipBarcode, lastError, DateTime.MinValue, DateTime.MinValue)
        {
        }

        public UDPPresenceMessage(string requesterAddress, string networkName, bool isChipPresent, SlaveStatus status, string chipBarcode, string lastError, DateTime startTime, DateTime endTime)
        {
            RequesterAddress = requesterAddress;
            NetworkName = networkName;
            IsChipPresent = isChipPresent;
            Status = status;
            ChipBarcode = chipBarcode;
            LastError = lastError;
            StartTime = startTime;
            EndTime = endTime;
        }

        public override string Content
        {
            get
            {
                // Eight fields follow the prefix in this order. Parse reads them back by position
                // f[0] to f[7], so any change must be made in both places.
                return UDPMessagePrefixes.Compose(UDPMessagePrefixes.Presence, RequesterAddress, NetworkName, UDPMessagePrefixes.Format(IsChipPresent),
                    Status.ToString(), ChipBarcode, LastError, UDPMessagePrefixes.Format(StartTime), UDPMessagePrefixes.Format(EndTime));
            }
        }

        public static UDPPresenceMessage Parse(string message)
        {
            string[] f = UDPMessagePrefixes.Fields(message, UDPMessagePrefixes.Presence, 8);
            // The flag is true only for "1". The status must be a SlaveStatus name, or Enum.Parse
            // throws.
            return new UDPPresenceMessage(f[0], f[1], f[2] == "1", (SlaveStatus)Enum.Parse(typeof(SlaveStatus), f[3]), f[4], f[5],
                UDPMessagePrefixes.ParseDateTime(f[6]), UDPMessagePrefixes.ParseDateTime(f[7]));
        }
    }

    /// <summary>
    /// A command from the master to the unit whose serial number is Target, or to every unit when
    /// Target is null or "*".
    /// </summary>
    public class UDPExecuteMessage : UDPRequestMessage
    {
        public string Target { get; private set; }
        public string Command { get; private set; }
        public string[] Arguments { get; private set; }

        public UDPExecuteMessage(string requesterAddress, string target, string command, params string[] arguments)
        {
            RequesterAddress = requesterAddress;
            Target = target;
            Command = command;
            Arguments = arguments;
        }

        public override string Content
        {
            get
            {
                // The three fixed fields come first, so Parse can split the arguments off at index
                // 3. A null Target is written as "%" and parses back as null.
                List<string> fields = new List<string> { RequesterAddress, Target, Command };
                fields.AddRange(Arguments);
                return UDPMessagePrefixes.Compose(UDPMessagePrefixes.Execute, fields.ToArray());
            }
        }

        public static UDPExecuteMessage Parse(string message)
        {
            string[] f = UDPMessagePrefixes.Fields(message, UDPMessagePrefixes.Execute, 3);
            // For "EXECUTE|A|*|RUN|x|y", f has 5 entries and arguments gets the 2 entries "x" and
            // "y". With no arguments, the array is empty, not null.
            string[] arguments = new string[f.Length - 3];
            Array.Copy(f, 3, arguments, 0, arguments.Length);
            return new UDPExecuteMessage(f[0], f[1], f[2], arguments);
        }
    }

    public class UDPExecuteAckMessage : UDPResponseMessage
    {
        /// <summary>
        /// The acknowledgement is addressed to the unit that sent the command.
        /// </summary>
        public UDPExecuteAckMessage(UDPExecuteMessage request, string responderAddress)
            : this(request.RequesterAddress, responderAddress)
        {
        }

        private UDPExecuteAckMessage(string requesterAddress, string responderAddress)
        {
            RequesterAddress = requesterAddress;
            ResponderAddress = responderAddress;
        }

        public override string Content
        {
            get { return UDPMessagePrefixes.Compose(UDPMessagePrefixes.ExecuteAck, RequesterAddress, ResponderAddress); }
        }

        public static UDPExecuteAckMessage Parse(string message)
        {
            // Only the two addresses are read. Any extra fields are decoded but ignored.
            string[] f = UDPMessagePrefixes.Fields(message, UDPMessagePrefixes.ExecuteAck, 2);
            return new UDPExecuteAckMessage(f[0], f[1]);
        }
    }

    /// <summary>
    /// The master asks the slave Target for its lock; RequesterName is the master's network name.
    /// </summary>
    public class UDPLockRequestMessage : UDPRequestMessage
    {
        public string Target { get; private set; }
        public string RequesterName { get; private set; }

        public UDPLockRequestMessage(string requesterAddress, string target, string requesterName)
        {
            RequesterAddress = requesterAddress;
            Target = target;
            RequesterName = requesterName;
        }

        public override string Content
        {
            // This has the same layout as LOCK_RELEASE. Only the prefix tells them apart, and
            // Fields rejects the other one.
            get { return UDPMessagePrefixes.Compose(UDPMessagePrefixes.LockRequest, RequesterAddress, Target, RequesterName); }
        }

        public static UDPLockRequestMessage Parse(string message)
        {
            string[] f = UDPMessagePrefixes.Fields(message, UDPMessagePrefixes.LockRequest, 3);
            return new UDPLockRequestMessage(f[0], f[1], f[2]);
        }
    }

    /// <summary>
    /// The master gives up the lock it holds on the slave Target.
    /// </summary>
    public class UDPLockReleaseMessage : UDPRequestMessage
    {
        public string Target { get; private set; }
        public string RequesterName { get; private set; }

        public UDPLockReleaseMessage(string requesterAddress, string target, string requesterName)
        {
            RequesterAddress = requesterAddress;
            Target = target;
            RequesterName = requesterName;
        }

        public override string Content
        {
            // The three fields are ordered as in the lock request, and Parse reads them back by
            // the same positions.
            get { return UDPMessagePrefixes.Compose(UDPMessagePrefixes.LockRelease, RequesterAddress, Target, RequesterName); }
        }

        public static UDPLockReleaseMessage Parse(string message)
        {
            string[] f = UDPMessagePrefixes.Fields(message, UDPMessagePrefixes.LockRelease, 3);
            return new UDPLockReleaseMessage(f[0], f[1], f[2]);
        }
    }

    /// <summary>
    /// A slave leaving slave mode tells its master that its lock is free.
    /// </summary>
    public class UDPLockReleasedMessage : UDPRequestMessage
    {
        public UDPLockReleasedMessage(string requesterAddress)
        {
            RequesterAddress = requesterAddress;
        }

        public override string Content
        {
            // Only the slave's own address is sent. The receiver must match it against the lock it
            // holds.
            get { return UDPMessagePrefixes.Compose(UDPMessagePrefixes.LockReleased, RequesterAddress); }
        }

        public static UDPLockReleasedMessage Parse(string message)
        {
            string[] f = UDPMessagePrefixes.Fields(message, UDPMessagePrefixes.LockReleased, 1);
            return new UDPLockReleasedMessage(f[0]);
        }
    }

    /// <summary>
    /// A slave grants its lock to the master that asked for it.
    /// </summary>
    public class UDPLockAcquiredMessage : UDPResponseMessage
    {
        /// <summary>
        /// The reply is addressed to the master that asked, taken from its request.
        /// ResponderAddress is the slave granting the lock.
        /// </summary>
        public UDPLockAcquiredMessage(UDPLockRequestMessage request, string responderAddress)
            : this(request.RequesterAddress, responderAddress)
        {
        }

        private UDPLockAcquiredMessage(string requesterAddress, string responderAddress)
        {
            RequesterAddress = requesterAddress;
            ResponderAddress = responderAddress;
        }

        public override string Content
        {
            get { return UDPMessagePrefixes.Compose(UDPMessagePrefixes.LockAcquired, RequesterAddress, ResponderAddress); }
        }

        public static UDPLockAcquiredMessage Parse(string message)
        {
            // Both addresses are needed, so text with one field throws FormatException.
            string[] f = UDPMessagePrefixes.Fields(message, UDPMessagePrefixes.LockAcquired, 2);
            return new UDPLockAcquiredMessage(f[0], f[1]);
        }
    }
}
