/*
 * Base view model for dialogs. Each instance gets its own Guid string as Id. Its flags and
 * DialogResult raise PropertyChanged through Set, and only when the value really changes. The OK
 * and Cancel commands forward to the Request actions, which the hosting code assigns after
 * construction.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Core.Shared.Interfaces.Dialogs;
using Core.Shared.Utilities.MVVM;

namespace Core.Shared.Utilities.Dialogs
{
    /// <summary>
    /// Base of the dialog view models.
    /// </summary>
    public class DialogContext : IDialogContext, INotifyPropertyChanged
    {
        #region Properties

        private bool topMost;

        private bool blockClose;

        private bool isActive;

        /// <summary>
        /// Stays Undefined until something sets a result.
        /// </summary>
        private DialogResult dialogResult = DialogResult.Undefined;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; } = Guid.NewGuid().ToString();

        public bool TopMost
        {
            get => topMost;
            set => Set(ref topMost, value);
        }

        public bool BlockClose
        {
            get => blockClose;
            set => Set(ref blockClose, value);
        }

        public bool IsActive
        {
            get => isActive;
            set => Set(ref isActive, value);
        }

        public Action RequestCancel { get; set; }

        public Action RequestReset { get; set; }

        public Action RequestApply { get; set; }

        public Action RequestOK { get; set; }

        public DialogResult DialogResult
        {
            get => dialogResult;
            set => Set(ref dialogResult, value);
        }

        /// <summary>
        /// Asks for OK through RequestOK.
        /// </summary>
        public ICommand OKCommand { get; }

        /// <summary>
        /// Asks for cancel through RequestCancel.
        /// </summary>
        public ICommand CancelCommand { get; }

        #endregion

        #region Constructors

        public DialogContext()
        {
            // The lambdas read RequestOK and RequestCancel when the command runs, not when it is
            // built. An action assigned later still takes effect, and while one is null the
            // command does nothing.
            OKCommand = new DelegateCommand(() => RequestOK?.Invoke());
            CancelCommand = new DelegateCommand(() => RequestCancel?.Invoke());
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Sets the field and raises PropertyChanged when the value changes.
        /// </summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            // Uses object.Equals, so value types are compared boxed. Setting TopMost to true when
            // it is already true raises no event.
            if (Equals(field, value))
            {
                return;
            }

            field = value;

            // CallerMemberName supplies the name of the calling property. Changing IsActive from
            // false to true raises "IsActive".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
