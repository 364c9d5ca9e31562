/*
 * Implemented by objects whose timestamp reference a caller can reset.
 */
using System;

namespace FirmwareInterface
{
    public interface ITimeReferenceTarget
    {
        void ResetTimeReference(TimeSpan timeReference);
    }
}
