/*
 * Tests which buttons and which default button the user message mapper gives each message type,
 * that a type without buttons throws, and how a selected cell becomes an expression.
 */
using System;
using Core.Shared.Interfaces.UserMessageService.Models;
using Core.Shared.Presentation.Models;
using Core.Shared.Presentation.UserMessages;
using Xunit;

namespace Core.Shared.Tests
{
    public class PresentationTests
    {
        [Theory]
        [InlineData(UserMessageType.Confirmation, UserMessageConfirmedResult.Ok, UserMessageConfirmedResult.Ok)]
        [InlineData(UserMessageType.FreezedConfirmation, UserMessageConfirmedResult.Ok, UserMessageConfirmedResult.Ok)]
        [InlineData(UserMessageType.ConfirmationWarning, UserMessageConfirmedResult.Yes | UserMessageConfirmedResult.No, UserMessageConfirmedResult.No)]
        [InlineData(UserMessageType.UnresponsiveError, UserMessageConfirmedResult.Ok, UserMessageConfirmedResult.Ok)]
        public void UserMessageUIMapper_GivesTheButtonsAndTheDefaultButtonOfAType(UserMessageType type, UserMessageConfirmedResult buttons, UserMessageConfirmedResult defaultButton)
        {
            Assert.Equal(buttons, UserMessageUIMapper.GetAvailableButtonsFor(type));
            Assert.Equal(defaultButton, UserMessageUIMapper.GetDefaultButtonFor(type));
        }

        [Fact]
        public void UserMessageUIMapper_TypeWithoutButtons_Throws()
        {
            // Info has no buttons, so both lookups throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => UserMessageUIMapper.GetAvailableButtonsFor(UserMessageType.Info));
            Assert.Throws<ArgumentOutOfRangeException>(() => UserMessageUIMapper.GetDefaultButtonFor(UserMessageType.Info));
        }

        [Fact]
        public void SelectedCellModel_ToExpression_CutsTheHeaderAndQuotesTheFirstValueLine()
        {
            // The header is cut to its first two letters. The value is cut to its first line, with
            // the leading spaces and the trailing space and carriage return trimmed, and then
            // quoted.
            var model = new SelectedCellModel("Name", "  first line \r\nsecond\nthird");

            Assert.Equal("[Na]\"first line\"", model.ToExpression());
            // Short inputs are kept whole: a one-letter header is not padded.
            Assert.Equal("[X]\"v\"", new SelectedCellModel("X", "v").ToExpression());
        }
    }
}
