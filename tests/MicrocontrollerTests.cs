/*
 * Drives MicrocontrollerDevice over a LoopbackBoard whose answer function stands in for the
 * controller. Board picks a reply from the command name and its first character parameter. It
 * stores the temperature target it receives and answers anything it does not know with a Nack. The
 * tests cover completed jobs, unsolicited and stray messages, commands that never finish, and how
 * heater factors are turned into the values sent.
 */
using System.Collections.Generic;
using System.Threading;
using FirmwareInterface;
using Xunit;

namespace Tests
{
    public class MicrocontrollerTests
    {
        private decimal target;

        private Message[] Board(Message c)
        {
            // The switch key is the name followed by the first character parameter, or a space if
            // there is none. So "vac" with 'R' becomes "vacR", and a plain "echo" becomes "echo ".
            char sub = c.Parameters.Count > 0 && c.Parameters[0] is CharParameter ? ((CharParameter)c.Parameters[0]).Character : ' ';
            switch (c.Name + sub)
            {
                case "echo ":
                    return LoopbackBoard.Done(c, c.Parameters.ToArray());
                case "getconf ":
                    return LoopbackBoard.Done(c, new IntParameter(1), new IntParameter(7));
                case "vacR":
                    return LoopbackBoard.Done(c, new DecimalParameter(14.7M));
                case "tempT":
                    // Parameter 1 of the "temp" 'T' command carries the value, which is kept so
                    // the test can compare it with what SetTargetTemp was given.
                    target = ((DecimalParameter)c.Parameters[1]).Value;
                    return LoopbackBoard.Done(c);
            }
            // The Nack carries the UnknownName code. SetPump gets this reply, and the test expects
            // that call to throw.
            return new Message[] { new Message(MessageTypes.Nack, c.OperationId, new IntParameter((int)MessageErrorCodes.UnknownName)) };
        }

        [Fact]
        public void BoardJobsRunOverTheMessageProtocol()
        {
            using (LoopbackBoard link = new LoopbackBoard(Board))
            {
                MicrocontrollerDevice device = new MicrocontrollerDevice(link);
                List<Message> unsolicited = new List<Message>();
                int errors = 0;
                device.MessageReceived += (s, e) => { lock (unsolicited) unsolicited.Add(e.Message); };
                device.CommunicationError += (s, e) => Interlocked.Increment(ref errors);

                device.VerifyEcho();
                device.QueryConfiguration();
                Assert.Equal(1, device.SetupCount);
                Assert.Equal("7", device.FirmwareVersion);
                Assert.Equal(14.7M, device.ReadVacuum());
                device.SetTargetTemp(60.5M);
                Assert.Equal(60.5M, target);
                Assert.Throws<MicrocontrollerDeviceException>(() => device.SetPump(true));

                // A Normal message and a Done for operation id 999, which no command used. The
                // first is expected as a MessageReceived event, the second as a
                // CommunicationError.
                link.Send(new Message(MessageTypes.Normal, 0, "rtd", new DecimalParameter(1.5M), new DecimalParameter(25.25M)),
                          new Message(MessageTypes.Done, 999, "vac"));
                // Polls for up to 100 × 20 ms, about two seconds, until both messages have been
                // handled.
                for (int i = 0; i < 100 && (unsolicited.Count < 2 || errors == 0); i++)
                    Thread.Sleep(20);
                Assert.Equal("rtd", unsolicited[0].Name);
                Assert.Equal(25.25M, ((DecimalParameter)unsolicited[0].Parameters[1]).Value);
                Assert.Equal(1, errors);
                device.Dispose();
            }
        }

        [Theory]
        [InlineData("nack")]
        [InlineData("error")]
        [InlineData("silent")]
        [InlineData("ack only")]
        public void CommandsThatDoNotCompleteThrow(string reply)
        {
            // None of the four reply modes ever sends Done, so ReadVacuum can never complete.
            using (LoopbackBoard link = new LoopbackBoard(c =>
            {
                switch (reply)
                {
                    case "nack": return new Message[] { new Message(MessageTypes.Nack, c.OperationId, new IntParameter(10)) };
                    case "error": return new Message[] { new Message(MessageTypes.Ack, c.OperationId), new Message(MessageTypes.Error, c.OperationId, new IntParameter(3)) };
                    case "silent": return new Message[0];
                    default: return new Message[] { new Message(MessageTypes.Ack, c.OperationId) };
                }
            }))
            {
                // Acknowledge and command timeouts of 300 ms make the "silent" and "ack only"
                // cases fail quickly.
                TestDevice device = new TestDevice(link, 300);
                Assert.Throws<MicrocontrollerDeviceException>(() => device.ReadVacuum());
                device.Dispose();
            }
        }

        private static decimal[] Factors(Message sent, int index)
        {
            Assert.Equal("cal", sent.Name);
            Assert.Equal('H', ((CharParameter)sent.Parameters[0]).Character);
            Assert.Equal(index, ((IntParameter)sent.Parameters[1]).Value);
            // After the 'H' and the heater index, parameters 2 to 4 are the three factors.
            return sent.Parameters.GetRange(2, 3).ConvertAll(p => ((DecimalParameter)p).Value).ToArray();
        }

        [Fact]
        public void SetHeaterFactorsSendsTheLineThroughTheQuadraticAt25And60()
        {
            using (LoopbackBoard link = new LoopbackBoard(c => LoopbackBoard.Done(c)))
            {
                MicrocontrollerDevice device = new MicrocontrollerDevice(link);
                // 0.001 T^2 + 0.1 T + 0.5: 3.625 at 25 and 10.1 at 60, so the line is 0.185 T - 1.
                device.SetHeaterFactors(2, 0.001M, 0.1M, 0.5M);
                // With no square term the line is just 0.1 T + 0.5.
                device.SetHeaterFactors(3, 0M, 0.1M, 0.5M);
                // A leading factor of 0 is followed by the slope and offset multiplied by 10000:
                // 0.185 becomes 1850 and -1 becomes -10000.
                Assert.Equal(new decimal[] { 0, 1850, -10000 }, Factors(link.Received[0], 2));
                Assert.Equal(new decimal[] { 0, 1000, 5000 }, Factors(link.Received[1], 3));
                device.Dispose();
            }
        }
    }
}
