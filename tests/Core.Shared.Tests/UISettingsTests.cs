/*
 * Checks that the zoom commands on UISettings clamp the zoom factor to the range 0.5 to 2.0,
 * disable themselves at each bound, and that reset returns the factor to 1.0.
 */
using System.Threading;
using Core.Shared.Utilities.Dispatchers;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Global;
using Core.Shared.Utilities.Notifications;
using Xunit;

namespace Core.Shared.Tests
{
    public class UISettingsTests
    {
        [Fact]
        public void ZoomCommands_StopAtTheirBounds_AndResetGoesBackToOne()
        {
            using var disposeStack = new DisposeStack();
            var uiDispatcher = new Dispatcher(disposeStack, "UI", "UI", ApartmentState.MTA, false, false);
            var uiSettings = new UISettings(disposeStack, uiDispatcher, new Notification<bool>("MainWindowBlocked"));
            // On freshly built settings, reset is expected to be unavailable because there is
            // nothing to reset yet.
            Assert.False(uiSettings.ResetZoomCommand.CanExecute(null));

            // Twenty steps are meant to overshoot the upper bound, so the assertions prove the
            // factor stops at 2.0 instead of growing further.
            for (var i = 0; i < 20; i++)
            {
                uiSettings.ZoomInCommand.Execute(null);
            }
            Assert.Equal(2.0, uiSettings.ZoomFactor);
            Assert.False(uiSettings.ZoomInCommand.CanExecute(null));

            for (var i = 0; i < 20; i++)
            {
                uiSettings.ZoomOutCommand.Execute(null);
            }
            Assert.Equal(0.5, uiSettings.ZoomFactor);
            Assert.False(uiSettings.ZoomOutCommand.CanExecute(null));
            // Reset becomes executable once the factor has moved away from its starting value.
            Assert.True(uiSettings.ResetZoomCommand.CanExecute(null));

            uiSettings.ResetZoomCommand.Execute(null);
            Assert.Equal(1.0, uiSettings.ZoomFactor);
        }
    }
}
