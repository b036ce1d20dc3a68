namespace Core.Shared.Interfaces.UserMessageService.Models
{
    /// <summary>
    /// Targets of a user message that stand for more than one participant.
    /// </summary>
    public static class Participants
    {
        public static string All => "All";

        public static string Me => "Me";
    }
}
