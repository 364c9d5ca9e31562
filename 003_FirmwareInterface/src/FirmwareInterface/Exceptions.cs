/*
 * Defines the failures raised by this library. HexParserException is thrown for unsupported HEX
 * record types, and the BootInterfaceException family covers protocol timeouts, bytes that were
 * not echoed or acknowledged, failed autobaud locks and commands answered without success.
 */
using System;

namespace FirmwareInterface
{
    public class HexParserException : Exception
    {
        public HexParserException() : base()
        {   
        }
    }

    public class BootInterfaceException : Exception
    {
        public BootInterfaceException() : base()
        {
        }
    }
    
    /// <summary>
    /// Response is the ReadResponse outcome; ErrorCode is the code byte that followed the status.
    /// </summary>
    public class BootInterfaceCommandException : BootInterfaceException
    {
        public BootInterface.BootCommandResponse Response {get; set;}
        public int ErrorCode {get; set;}

        public BootInterfaceCommandException(BootInterface.BootCommandResponse response, int errorCode) : base()
        {
            Response = response;
            ErrorCode = errorCode;
        }
    }

    public class TimeoutBootInterfaceException : BootInterfaceException
    {
        public TimeoutBootInterfaceException() : base()
        {
        }
    }
    public class UnexceptedResponseException : BootInterfaceException
    {
        public UnexceptedResponseException() : base()
        {
        }
    }

    public class AutoBaudLockException : BootInterfaceException
    {
        public AutoBaudLockException() : base()
        {
        }
    }

}
