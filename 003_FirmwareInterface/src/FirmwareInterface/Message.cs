using System;
using System.Collections.Generic;
using System.Globalization;

namespace FirmwareInterface
{
    /// <summary>
    /// A message between the host and the controller board.
    /// Wire format (ASCII, at most 256 characters including start and end):
    /// <code>#id type name param param ...\r</code>
    /// - '#' starts a message ('!' starts a debug message of the same layout), '\r' ends it;
    /// - fields are separated by one space;
    /// - id: the operation id, decimal, right after the start character;
    /// - type: the MessageTypes value, decimal (0 Normal, 100 Ack, 101 Done, 102 Error, 110 Nack);
    /// - name: letters, digits and '_', at most 16 characters; a Normal message must have one,
    ///   the other types may leave it out ("-" stands for no name);
    /// - each parameter: a type marker and the value, i (int), d (decimal, invariant culture with
    ///   '.'), c (one character): e.g. "i34", "d0.45", "cY".
    /// Example: <c>#12 0 echo i34 d0.45 cY\r</c>, answered by <c>#12 100 -\r</c> and
    /// <c>#12 101 echo i34 d0.45 cY\r</c>.
    /// </summary>
    public class Message
    {
        public const char StartCharacter = '#';
        public const char StartDebugCharacter = '!';
        public const char EndCharacter = '\r';
        public const char Separator = ' ';
        public const int MaxNameLength = 16;
        private const string NoName = "-";

        private MessageTypes type;
        private int operationId;
        private string name;
        private List<Parameter> parameters = new List<Parameter>();

        public Message()
        {
        }

        public Message(MessageTypes type, int operationId, params Parameter[] parameters)
            : this(type, operationId, null, parameters)
        {
        }

        public Message(MessageTypes type, int operationId, string name, params Parameter[] parameters)
        {
            this.type = type;
            this.operationId = operationId;
            this.name = name;
            this.parameters.AddRange(parameters);
        }

        public MessageTypes Type
        {
            get { return type; }
            set { type = value; }
        }

        public int OperationId
        {
            get { return operationId; }
            set { operationId = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public List<Parameter> Parameters
        {
            get { return parameters; }
        }

        public override string ToString()
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            text.Append(StartCharacter);
            text.Append(operationId.ToString(CultureInfo.InvariantCulture));
            text.Append(Separator);
            text.Append(((int)type).ToString(CultureInfo.InvariantCulture));
            text.Append(Separator);
            text.Append(String.IsNullOrEmpty(name) ? NoName : name);
            foreach (Parameter parameter in parameters)
            {
                text.Append(Separator);
                text.Append(parameter.ToString());
            }
            text.Append(EndCharacter);
            return text.ToString();
        }

        /// <summary>
        /// Reads the operation id that follows the start character; 0 when there is none.
        /// </summary>
        public static int TryParseID(char[] buffer)
        {
            int id = 0;
            for (int i = 1; i < buffer.Length && i < 10 && Char.IsDigit(buffer[i]); i++)
            {
                id = id * 10 + (buffer[i] - '0');
            }
            return id;
        }

        /// <summary>
        /// Parses a message from its text (start character and content, no end character).
        /// Returns null for a malformed message, with the reason in errorCode; operationId is
        /// set whenever the id could be read.
        /// </summary>
        public static Message FromString(string text, out int operationId, out MessageErrorCodes errorCode)
        {
            operationId = 0;
            errorCode = MessageErrorCodes.None;
            if (text.Length >= 256)
            {
                operationId = TryParseID(text.ToCharArray());
                errorCode = MessageErrorCodes.TooLong;
                return null;
            }
            if (text.Length < 2 || (text[0] != StartCharacter && text[0] != StartDebugCharacter))
            {
                errorCode = MessageErrorCodes.InvalidFormat;
                return null;
            }
            string[] fields = text.Substring(1).Split(Separator);
            int type;
            if (!Int32.TryParse(fields[0], NumberStyles.None, CultureInfo.InvariantCulture, out operationId)
                || fields.Length < 2
                || !Int32.TryParse(fields[1], NumberStyles.None, CultureInfo.InvariantCulture, out type)
                || !Enum.IsDefined(typeof(MessageTypes), type))
            {
                errorCode = MessageErrorCodes.InvalidFormat;
                return null;
            }
            string name = fields.Length > 2 && fields[2] != NoName ? fields[2] : null;
            if (String.IsNullOrEmpty(name))
            {
                if ((MessageTypes)type == MessageTypes.Normal)
                {
                    errorCode = MessageErrorCodes.NameMissing;
                    return null;
                }
                name = null;
            }
            else if (name.Length > MaxNameLength)
            {
                errorCode = MessageErrorCodes.NameTooLong;
                return null;
            }
            else
            {
                foreach (char c in name)
                {
                    if (!Char.IsLetterOrDigit(c) && c != '_')
                    {
                        errorCode = MessageErrorCodes.InvalidFormat;
                        return null;
                    }
                }
            }
            Message message = new Message((MessageTypes)type, operationId, name);
            for (int i = 3; i < fields.Length; i++)
            {
                Parameter parameter = Parameter.Parse(fields[i], out errorCode);
                if (parameter == null)
                {
                    return null;
                }
                message.Parameters.Add(parameter);
            }
            return message;
        }
    }
}
