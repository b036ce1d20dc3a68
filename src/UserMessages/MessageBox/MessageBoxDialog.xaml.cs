/*
 * Shows a message box and records the pressed button's result in the view model's Result before
 * closing. UserMessageUIMapper reads the view model's Type and decides which buttons are visible
 * and which one starts as the Enter-key default. PrepareShow sets this up and attaches the click
 * handlers, and OnClosed detaches them again, so each showing is paired with one close. Arrow and
 * Tab keys move the default through the visible buttons in the fixed order of OrderedButtons and
 * wrap at either end. Escape closes without setting a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Core.Shared.Interfaces.UserMessageService.Models;
using Core.Shared.Presentation.Dialogs;
using Core.Shared.Presentation.Extensions;
using Core.Shared.Presentation.Resources;
using Core.Shared.Presentation.Windows;
using Core.Shared.Utilities.UserMessages.MessageBox;

namespace Core.Shared.Presentation.UserMessages.MessageBox
{
    public sealed partial class MessageBoxDialog : WindowEx
    {
        /// <summary>
        /// Maps each result to its button; the navigation methods walk it in the order entries are
        /// added, Ok through Cancel.
        /// </summary>
        private Dictionary<UserMessageConfirmedResult, Button> OrderedButtons { get; } = new Dictionary<UserMessageConfirmedResult, Button>();

        /// <summary>
        /// Result whose button currently has IsDefault; PrepareShow sets it from the mapper, and
        /// keyboard navigation changes it.
        /// </summary>
        private UserMessageConfirmedResult _defaultButton;

        public MessageBoxDialog()
        {
            InitializeComponent();

            FillOrderedButtons();
        }

        private void FillOrderedButtons()
        {
            // Add throws on a duplicate key, so clearing first lets the map be filled again.
            OrderedButtons.Clear();

            OrderedButtons.Add(UserMessageConfirmedResult.Ok, MessageBoxControl.OkButton);
            OrderedButtons.Add(UserMessageConfirmedResult.Yes, MessageBoxControl.YesButton);
            OrderedButtons.Add(UserMessageConfirmedResult.No, MessageBoxControl.NoButton);
            OrderedButtons.Add(UserMessageConfirmedResult.Abort, MessageBoxControl.AbortButton);
            OrderedButtons.Add(UserMessageConfirmedResult.Retry, MessageBoxControl.RetryButton);
            OrderedButtons.Add(UserMessageConfirmedResult.Ignore, MessageBoxControl.IgnoreButton);
            OrderedButtons.Add(UserMessageConfirmedResult.Cancel, MessageBoxControl.CancelButton);
        }

        private void UpdateVisibilityOfButtons()
        {
            // Used as a flags value: each button is shown only when its result's bit is set, and
            // collapsed buttons are skipped by keyboard navigation.
            var availableButtons = UserMessageUIMapper.GetAvailableButtonsFor(MessageBoxViewModel.Type);

            MessageBoxControl.OkButton.Visibility = availableButtons.HasFlag(UserMessageConfirmedResult.Ok) ? Visibility.Visible : Visibility.Collapsed;
            MessageBoxControl.YesButton.Visibility = availableButtons.HasFlag(UserMessageConfirmedResult.Yes) ? Visibility.Visible : Visibility.Collapsed;
            MessageBoxControl.NoButton.Visibility = availableButtons.HasFlag(UserMessageConfirmedResult.No) ? Visibility.Visible : Visibility.Collapsed;
            MessageBoxControl.AbortButton.Visibility = availableButtons.HasFlag(UserMessageConfirmedResult.Abort) ? Visibility.Visible : Visibility.Collapsed;
            MessageBoxControl.RetryButton.Visibility = availableButtons.HasFlag(UserMessageConfirmedResult.Retry) ? Visibility.Visible : Visibility.Collapsed;
            MessageBoxControl.IgnoreButton.Visibility = availableButtons.HasFlag(UserMessageConfirmedResult.Ignore) ? Visibility.Visible : Visibility.Collapsed;
            MessageBoxControl.CancelButton.Visibility = availableButtons.HasFlag(UserMessageConfirmedResult.Cancel) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SelectDefaultButton()
        {
            // At most one button becomes the Enter-key default, the one matching _defaultButton;
            // if it matches none of the seven, no button is default.
            MessageBoxControl.OkButton.IsDefault = _defaultButton == UserMessageConfirmedResult.Ok;
            MessageBoxControl.YesButton.IsDefault = _defaultButton == UserMessageConfirmedResult.Yes;
            MessageBoxControl.NoButton.IsDefault = _defaultButton == UserMessageConfirmedResult.No;
            MessageBoxControl.AbortButton.IsDefault = _defaultButton == UserMessageConfirmedResult.Abort;
            MessageBoxControl.RetryButton.IsDefault = _defaultButton == UserMessageConfirmedResult.Retry;
            MessageBoxControl.IgnoreButton.IsDefault = _defaultButton == UserMessageConfirmedResult.Ignore;
            MessageBoxControl.CancelButton.IsDefault = _defaultButton == UserMessageConfirmedResult.Cancel;
        }

        private void SubscribeToButtons()
        {
            foreach (var button in OrderedButtons.Values)
            {
                button.Click += OnButtonClick;
            }
        }

        private void UnSubscribeFromButtons()
        {
            foreach (var button in OrderedButtons.Values)
            {
                button.Click -= OnButtonClick;
            }
        }

        private void OnButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Finds the result whose button raised the click; if the sender matches none, Result
            // keeps its previous value, but the dialog still closes.
            foreach (var kvp in OrderedButtons.Where(item => item.Value.Equals(sender)))
            {
                MessageBoxViewModel.Result = kvp.Key;
                break;
            }

            Close();
        }

        /// <summary>
        /// Assumes DataContext holds a MessageBoxViewModel, so it must be set before PrepareShow
        /// runs; any other object makes the cast throw.
        /// </summary>
        private MessageBoxViewModel MessageBoxViewModel => (MessageBoxViewModel)DataContext;

        protected override void PrepareShow()
        {
            // Runs before any navigation can happen, since the next and previous lookups read each
            // button's Visibility.
            UpdateVisibilityOfButtons();
            _defaultButton = UserMessageUIMapper.GetDefaultButtonFor(MessageBoxViewModel.Type);
            SelectDefaultButton();
            SubscribeToButtons();

            // Detached again in OnClosed together with the click handlers.
            Closed += OnClosed;
        }

        private void OnClosed(object sender, EventArgs eventArgs)
        {
            Closed -= OnClosed;

            UnSubscribeFromButtons();
        }

        protected override void OnKeyDown(KeyEventArgs eventArgs)
        {
            // Escape closes without touching Result, leaving whatever value the view model already
            // held.
            if (WindowUtils.IsEscapePressed(eventArgs))
            {
                Close();
                eventArgs.Handled = true;
            }
            else if (WindowUtils.IsRightOrDownOrTabPressed(eventArgs))
            {
                SelectNextDefaultButton();
                eventArgs.Handled = true;
            }
            else if (WindowUtils.IsLeftOrUpOrShiftTabPressed(eventArgs))
            {
                SelectPreviousDefaultButton();
                eventArgs.Handled = true;
            }

            // The base handler runs for every key, including those marked Handled above.
            base.OnKeyDown(eventArgs);
        }

        /// <summary>
        /// Skips entries up to and including currentDefault, then returns the first visible button
        /// after it; if none follows, or currentDefault is not in the map, FirstOrDefault yields
        /// the enum's default value. Example: with Yes, No and Cancel visible and No current, Abort
        /// to Ignore are collapsed, so Cancel is returned.
        /// </summary>
        private UserMessageConfirmedResult NextDefault(UserMessageConfirmedResult currentDefault)
        {
            return OrderedButtons
                  .SkipWhile(x => x.Key != currentDefault)
                  .Skip(1)
                  .Where(item => item.Value.Visibility == Visibility.Visible)
                  .Select(item => item.Key)
                  .FirstOrDefault();
        }

        /// <summary>
        /// Same walk over the reversed order. Example: with Yes, No and Cancel visible and Yes
        /// current, only the collapsed Ok lies before it, so nothing is found.
        /// </summary>
        private UserMessageConfirmedResult PreviousDefault(UserMessageConfirmedResult currentDefault)
        {
            return OrderedButtons
                  .Reverse()
                  .SkipWhile(x => x.Key != currentDefault)
                  .Skip(1)
                  .Where(item => item.Value.Visibility == Visibility.Visible)
                  .Select(item => item.Key)
                  .FirstOrDefault();
        }

        /// <summary>
        /// First visible button in forward order, used when moving past the end.
        /// </summary>
        private UserMessageConfirmedResult FirstDefault()
        {
            return OrderedButtons.Where(item => item.Value.Visibility == Visibility.Visible)
                                 .Select(item => item.Key)
                                 .FirstOrDefault();
        }

        /// <summary>
        /// Last visible button, taken as the first visible one in reversed order.
        /// </summary>
        private UserMessageConfirmedResult LastDefault()
        {
            return OrderedButtons.Reverse()
                                 .Where(item => item.Value.Visibility == Visibility.Visible)
                                 .Select(item => item.Key)
                                 .FirstOrDefault();
        }

        private void SelectNextDefaultButton()
        {
            var next = NextDefault(_defaultButton);

            // NoConfirmedResult is treated as running off the end, so navigation wraps: from
            // Cancel in the example above it returns to Yes.
            if (next == UserMessageConfirmedResult.NoConfirmedResult)
            {
                next = FirstDefault();
            }

            _defaultButton = next;
            SelectDefaultButton();
        }

        private void SelectPreviousDefaultButton()
        {
            var previous = PreviousDefault(_defaultButton);

            // Wraps backwards: from Yes in the example it goes to Cancel.
            if (previous == UserMessageConfirmedResult.NoConfirmedResult)
            {
                previous = LastDefault();
            }

            _defaultButton = previous;
            SelectDefaultButton();
        }
    }
}
