using Core.Shared.Interfaces.Interactors;
using Core.Shared.Interfaces.UserMessageService;

namespace Core.Shared.Utilities.Global
{
    /// <summary>
    /// Services of the application that every part reaches without having them handed in; they
    /// are set while the application starts.
    /// </summary>
    public static class GlobalShortcut
    {
        #region Properties

        public static Settings Settings { get; set; }

        public static UISettings UISettings { get; set; }

        public static IKeyEventsSource KeyEvents { get; set; }

        public static ITextInputSource TextInput { get; set; }

        public static IUserMessageService LocalUserMessages { get; set; }

        #endregion
    }
}
