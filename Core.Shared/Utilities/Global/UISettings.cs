/*
 * Holds user interface settings for views to bind to, and raises PropertyChanged through Set only
 * when a value really changes. The three zoom commands move ZoomFactor in steps of 0.1 between 0.5
 * and 2.0, and the ZoomFactor setter refreshes whether each command can run. MainWindowBlocked
 * follows a notification, and each change is posted to the UI dispatcher. That association is tied
 * to this object's own dispose stack.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Notifications;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.MVVM;

namespace Core.Shared.Utilities.Global
{
    /// <summary>
    /// Settings of the user interface that views bind to; changes are announced through
    /// PropertyChanged.
    /// </summary>
    public sealed class UISettings : DisposableObjectBase, INotifyPropertyChanged
    {
        #region Properties

        private const double MinimumZoomFactor = 0.5;

        private const double MaximumZoomFactor = 2.0;

        private const double ZoomStep = 0.1;

        private IDispatcher UIDispatcher { get; }

        private bool blurBackgroundWhenDisabled;

        private double zoomFactor = 1.0;

        /// <summary>
        /// Value tuples compare by value in Set, so assigning the same pair again raises nothing.
        /// </summary>
        private (double X, double Y) dpiScaleFactor = (1.0, 1.0);

        private double rotateAngle;

        private bool mainWindowBlocked;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Blur the main window while a modal dialog blocks it.
        /// </summary>
        public bool BlurBackgroundWhenDisabled
        {
            get => blurBackgroundWhenDisabled;
            set => Set(ref blurBackgroundWhenDisabled, value);
        }

        /// <summary>
        /// 1.0 means no zoom; the commands keep it within 0.5 and 2.0.
        /// </summary>
        public double ZoomFactor
        {
            get => zoomFactor;
            set
            {
                // Whether the commands can run depends on ZoomFactor, so they are refreshed only
                // when it actually changed.
                if (Set(ref zoomFactor, value))
                {
                    ZoomInCommand.RaiseCanExecuteChanged();
                    ZoomOutCommand.RaiseCanExecuteChanged();
                    ResetZoomCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public (double X, double Y) DpiScaleFactor
        {
            get => dpiScaleFactor;
            set => Set(ref dpiScaleFactor, value);
        }

        /// <summary>
        /// Angle in degrees the user interface is rotated by.
        /// </summary>
        public double RotateAngle
        {
            get => rotateAngle;
            set => Set(ref rotateAngle, value);
        }

        /// <summary>
        /// A modal dialog blocks the main window.
        /// </summary>
        public bool MainWindowBlocked
        {
            get => mainWindowBlocked;
            private set => Set(ref mainWindowBlocked, value);
        }

        public DelegateCommand ZoomInCommand { get; }

        public DelegateCommand ZoomOutCommand { get; }

        public DelegateCommand ResetZoomCommand { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="disposeStack">DisposeStack.</param>
        /// <param name="uiDispatcher">Dispatcher MainWindowBlocked changes on.</param>
        /// <param name="mainWindowBlocked">Raised when the main window is blocked and unblocked.</param>
        public UISettings(IDisposeStack disposeStack, IDispatcher uiDispatcher, INotification<bool> mainWindowBlocked) : base(disposeStack)
        {
            UIDispatcher = uiDispatcher;

            // Rounding to one decimal removes binary drift: 0.7 + 0.1 gives 0.7999999999999999,
            // which rounds to 0.8. Math.Min keeps the result at 2.0, and the command cannot run
            // once 2.0 is reached.
            ZoomInCommand = new DelegateCommand(() => ZoomFactor = Math.Min(MaximumZoomFactor, Math.Round(ZoomFactor + ZoomStep, 1)),
                                                () => ZoomFactor < MaximumZoomFactor);
            // Same stepping, downward: Math.Max keeps the result at 0.5, and the command cannot
            // run at 0.5.
            ZoomOutCommand = new DelegateCommand(() => ZoomFactor = Math.Max(MinimumZoomFactor, Math.Round(ZoomFactor - ZoomStep, 1)),
                                                 () => ZoomFactor > MinimumZoomFactor);
            // Exact comparison works for stepped values because rounding lands back on exactly
            // 1.0, e.g. 0.9 + 0.1 rounds to 1.0.
            ResetZoomCommand = new DelegateCommand(() => ZoomFactor = 1.0, () => !ZoomFactor.Equals(1.0));

            // Posting means the property and its PropertyChanged change only on the UI dispatcher
            // thread, whatever thread raises the notification, and the raiser does not wait.
            mainWindowBlocked.Associate(DisposeStack, blocked => UIDispatcher.Post(() => MainWindowBlocked = blocked));
        }

        #endregion

        #region Helpers

        private bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            // object.Equals compares boxed doubles, booleans and tuples by value; returning false
            // tells the caller nothing changed.
            if (Equals(field, value))
            {
                return false;
            }

            field = value;

            // Raised synchronously on the thread that set the value.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            return true;
        }

        #endregion
    }
}
