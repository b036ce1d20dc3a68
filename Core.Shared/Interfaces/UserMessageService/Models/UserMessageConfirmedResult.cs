using System;

namespace Core.Shared.Interfaces.UserMessageService.Models
{
    /// <summary>
    /// The button a user chose; as flags, the buttons a message offers.
    /// </summary>
    [Flags]
    public enum UserMessageConfirmedResult
    {
        NoConfirmedResult = 0,
        Ok = 1,
        Yes = 2,
        No = 4,
        Abort = 8,
        Retry = 16,
        Ignore = 32,
        Cancel = 64
    }
}
