/*
 * Adds custom entries to a window's system menu and routes their clicks to commands. When the
 * window loads, it gets the native system menu handle, inserts a separator plus one entry per item
 * in MenuItems at the top, and hooks its message loop. Each time the menu opens, the entries'
 * enabled and checked states are refreshed from GetItemFlags. Choosing an entry runs the matching
 * item's command. Items must be in MenuItems before Loaded fires, because entries are inserted
 * only there.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Core.Shared.Presentation.Windows
{
    public class SystemMenuItems : FreezableCollection<SystemMenuItem>
    {
        public SystemMenuItems()
            : base()
        {
        }
    }

    public class SystemMenuWindow : Window
    {
        public static readonly DependencyProperty MenuItemsProperty = DependencyProperty.Register("MenuItems", typeof(SystemMenuItems), typeof(SystemMenuWindow), new PropertyMetadata(OnMenuItemsChanged));

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr menu, uint uIDEnableItem, uint uEnable);

        [DllImport("user32", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InsertMenu(IntPtr menu, uint position, uint flags, uint itemId, string itemText);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool ModifyMenu(IntPtr menu, uint position, uint flags, IntPtr itemId, string itemText);

        private const uint WM_SYSCOMMAND = 0x112;
        private const uint WM_INITMENUPOPUP = 279;

        private const uint MF_SEPARATOR = 0x00000800;
        /// <summary>
        /// MF_BYCOMMAND, MF_STRING and MF_ENABLED are zero. So leaving out MF_BYPOSITION addresses
        /// an entry by command id, and an unset flag means an enabled text entry.
        /// </summary>
        private const uint MF_BYCOMMAND = 0x00000000;
        private const uint MF_BYPOSITION = 0x00000400;
        private const uint MF_STRING = 0x00000000;
        private const uint MF_ENABLED = 0x00000000;
        private const uint MF_DISABLED = 0x00000002;
        private const uint MF_CHECKED = 0x00000008;

        /// <summary>
        /// Native system menu handle, set on Loaded. It is compared with the WM_INITMENUPOPUP
        /// wParam to tell this menu apart from other popups.
        /// </summary>
        private IntPtr SystemMenu
        {
            get;
            set;
        }

        public SystemMenuItems MenuItems
        {
            get
            {
                return (SystemMenuItems)GetValue(MenuItemsProperty);
            }
            set
            {
                SetValue(MenuItemsProperty, value);
            }
        }

        public SystemMenuWindow()
        {
            Loaded += SystemMenuWindow_Loaded;

            // Each window starts with its own empty collection rather than a shared default value.
            MenuItems = new SystemMenuItems();
        }

        private static void OnMenuItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as SystemMenuWindow;
            if (window == null)
            {
                return;
            }

            if (e.NewValue != null)
            {
                window.MenuItems = e.NewValue as SystemMenuItems;
            }
        }

        private void SystemMenuWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var windowInteropHelper = new WindowInteropHelper(this);
            // Passing false returns the window's current system menu for editing instead of
            // restoring the default one.
            SystemMenu = GetSystemMenu(windowInteropHelper.Handle, false);

            // The separator is inserted at position 0 first, then the items above it in their
            // declared order. With items A and B the menu reads A, B, separator, then the original
            // entries.
            if (MenuItems.Count > 0)
            {
                InsertMenu(SystemMenu, 0, MF_SEPARATOR | MF_BYPOSITION, 0, string.Empty);
            }

            var position = 0u;
            foreach (var menuItem in MenuItems)
            {
                // Each item's Id becomes its command id, which WndProc and the refresh on menu
                // open use to find the entry again.
                InsertMenu(SystemMenu, position++, GetItemFlags(menuItem) | MF_BYPOSITION, menuItem.Id, menuItem.Header);
            }

            HwndSource.FromHwnd(windowInteropHelper.Handle)?.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch ((uint)msg)
            {
                case WM_SYSCOMMAND:
                {
                    // The wParam is matched against item Ids, and the first item with that Id
                    // runs. Built-in commands such as move or close find no item and leave handled
                    // false, so default processing goes on.
                    var menuItem = MenuItems.FirstOrDefault(mi => mi.Id == wParam.ToInt32());
                    if (menuItem != null)
                    {
                        menuItem.Command.Execute(menuItem.CommandParameter);
                        handled = true;
                    }
                    break;
                }
                case WM_INITMENUPOPUP:
                    if (SystemMenu == wParam)
                    {
                        foreach (var menuItem in MenuItems)
                        {
                            // Without MF_BYPOSITION this addresses the entry by its Id. It
                            // rewrites text, enabled state and checked state on every opening, so
                            // they follow CanExecute and Checked.
                            ModifyMenu(SystemMenu, menuItem.Id, GetItemFlags(menuItem), new IntPtr(menuItem.Id), menuItem.Header);
                        }

                        handled = true;
                    }
                    break;
            }

            // The zero result is used only when handled was set; otherwise default processing
            // supplies the result.
            return IntPtr.Zero;
        }

        private static uint GetItemFlags(SystemMenuItem item)
        {
            uint flags = 0;
            // An item with no command, or whose command cannot execute with its parameter, is
            // shown disabled. Example: an executable command with Checked set gives MF_CHECKED
            // alone, 0x8.
            if (item.Command == null || !item.Command.CanExecute(item.CommandParameter))
            {
                flags = flags | MF_DISABLED;
            }

            if (item.Checked)
            {
                flags = flags | MF_CHECKED;
            }

            return flags;
        }
    }
}
