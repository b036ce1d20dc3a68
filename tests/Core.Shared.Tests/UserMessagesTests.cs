/*
 * Checks that LocalUserMessages raises a notification when a message is added and another when
 * input is provided, and that providing input writes the input text and a provided flag onto the
 * same message object. Both handlers signal a shared countdown, and the assertions run only after
 * both have fired.
 */
using System.Threading;
using Core.Shared.Interfaces.UserMessageService;
using Core.Shared.Interfaces.UserMessageService.Models;
using Core.Shared.Utilities.Dispatchers;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.UserMessages;
using Xunit;

namespace Core.Shared.Tests
{
    public class UserMessagesTests
    {
        [Fact]
        public void LocalUserMessages_RaisesUserMessageAdded_AndRecordsTheProvidedInput()
        {
            using var disposeStack = new DisposeStack();
            var dispatcher = new Dispatcher(disposeStack, "Notifications", "Notifications", ApartmentState.MTA, false, true);
            IUserMessageService userMessages = new LocalUserMessages(dispatcher);
            var message = new InputUserMessageModel { Target = Participants.Me, Message = "Name?" };
            UserMessageModel added = null;
            InputUserMessageModel provided = null;
            // The count of two matches the two expected notifications, so the wait ends only after
            // both handlers have run.
            var raised = new CountdownEvent(2);
            userMessages.Notifications.UserMessageAdded.Associate(disposeStack, x => { added = x; raised.Signal(); });
            userMessages.Notifications.InputProvided.Associate(disposeStack, x => { provided = x; raised.Signal(); });

            userMessages.Add(message);
            userMessages.ProvideInput(message, true, "Ann");

            // The five-second timeout makes a missing notification fail the test instead of
            // blocking it forever.
            Assert.True(raised.Wait(5000));
            // Assert.Same requires the handlers to receive the very instance that was added, not
            // an equal copy.
            Assert.Same(message, added);
            Assert.Same(message, provided);
            Assert.True(message.Provided);
            Assert.Equal("Ann", message.Input);
        }
    }
}
