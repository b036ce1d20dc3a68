/*
 * Describes one entry of a window's system menu as a Freezable with five dependency properties: a
 * numeric id, a header text, a command with its parameter, and a checked flag.
 */
using System.Windows;
using System.Windows.Input;

namespace Core.Shared.Presentation.Windows
{
    /// <summary>
    /// An item that SystemMenuWindow adds to the window's system menu.
    /// </summary>
    public class SystemMenuItem : Freezable
    {
        #region Properties

        /// <summary>
        /// Each property is registered without metadata, so each defaults to its type's default
        /// value: Id 0, Header, Command and CommandParameter null, and Checked false.
        /// </summary>
        public static readonly DependencyProperty IdProperty = DependencyProperty.Register("Id", typeof(uint), typeof(SystemMenuItem));

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(SystemMenuItem));

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(SystemMenuItem));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(SystemMenuItem));

        public static readonly DependencyProperty CheckedProperty = DependencyProperty.Register("Checked", typeof(bool), typeof(SystemMenuItem));

        /// <summary>
        /// Command id of the item in the native menu; it must not clash with the system's own.
        /// </summary>
        public uint Id
        {
            get => (uint)GetValue(IdProperty);
            set => SetValue(IdProperty, value);
        }

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        #endregion

        #region Interface

        /// <summary>
        /// Freezable requires this factory, and cloning a Freezable creates its new instance
        /// through it. A subclass therefore needs its own override to be cloned as its own type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new SystemMenuItem();
        }

        #endregion
    }
}
