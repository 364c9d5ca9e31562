/*
 * Tests the wire text of Message. One test sends a message through ToString and FromString and
 * back. The other passes one malformed line for each error code and checks that FromString returns
 * null with that code.
 */
using FirmwareInterface;
using Xunit;

namespace Tests
{
    public class MessageTests
    {
        [Fact]
        public void MessageRoundTripsThroughItsWireText()
        {
            Message sent = new Message(MessageTypes.Done, 4711, "echo", new IntParameter(-34), new DecimalParameter(-0.45M), new CharParameter('Y'));
            string text = sent.ToString();
            // The text is '#', the operation id, the type number (101 here for Done), the name,
            // and then each parameter as a type letter followed by its value. It ends with a
            // carriage return.
            Assert.Equal("#4711 101 echo i-34 d-0.45 cY\r", text);
            int id;
            MessageErrorCodes error;
            // The trailing '\r' is trimmed before parsing, because FromString is given the text
            // without its end character.
            Message read = Message.FromString(text.TrimEnd('\r'), out id, out error);
            Assert.Equal(4711, id);
            Assert.Equal(MessageErrorCodes.None, error);
            Assert.Equal(MessageTypes.Done, read.Type);
            Assert.Equal("echo", read.Name);
            Assert.Equal(-34, ((IntParameter)read.Parameters[0]).Value);
            Assert.Equal(-0.45M, ((DecimalParameter)read.Parameters[1]).Value);
            Assert.Equal('Y', ((CharParameter)read.Parameters[2]).Character);
            // A "-" in the name position, on a line that starts with '!', parses to a null Name.
            Assert.Null(Message.FromString("!5 100 -", out id, out error).Name);
        }

        [Theory]
        [InlineData("#12 0", MessageErrorCodes.NameMissing)]
        [InlineData("#12 0 abcdefghijklmnopq", MessageErrorCodes.NameTooLong)]
        [InlineData("#12 0 ec-ho", MessageErrorCodes.InvalidFormat)]
        [InlineData("#12 55 echo", MessageErrorCodes.InvalidFormat)]
        [InlineData("12 0 echo", MessageErrorCodes.InvalidFormat)]
        [InlineData("#12 0 echo q5", MessageErrorCodes.UnknownParameterType)]
        [InlineData("#12 0 echo 5", MessageErrorCodes.MissingParameterType)]
        [InlineData("#12 0 echo iabc", MessageErrorCodes.InvalidParameterFormat)]
        [InlineData("#12 0 echo cYY", MessageErrorCodes.InvalidParameterFormat)]
        [InlineData("#12 0 echo i1  i2", MessageErrorCodes.ParameterMissing)]
        [InlineData("#12 0 echo d1234567890123456789012345", MessageErrorCodes.ParameterTooLong)]
        [InlineData("#12 0 echo cY", MessageErrorCodes.TooLong)]
        public void MalformedMessagesGiveTheirErrorCode(string text, MessageErrorCodes expected)
        {
            // The TooLong case pads a valid line to 256 characters, so length is the only reason
            // for it to fail.
            if (expected == MessageErrorCodes.TooLong)
                text = text.PadRight(256, 'Y');
            int id;
            MessageErrorCodes error;
            Assert.Null(Message.FromString(text, out id, out error));
            Assert.Equal(expected, error);
            // The id must already have been read for lines that start with '#' and fail later in
            // the line. InvalidFormat cases are not checked for it.
            if (text[0] == '#' && expected != MessageErrorCodes.InvalidFormat)
                Assert.Equal(12, id);
        }
    }
}
