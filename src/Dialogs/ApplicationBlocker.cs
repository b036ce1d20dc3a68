/*
 * Disables every window of the running WPF application while a modal operation is active, and
 * re-enables them when it ends. Each window keeps a nesting count, so Block and Unblock calls must
 * be paired. Block disables and flags windows seen for the first time and raises
 * MainWindowBlocked(true) for the main window. Unblock decrements every count, restores windows
 * that reach zero and raises MainWindowBlocked(false). Both then wait on the dispatcher so queued
 * UI work settles before returning.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Core.Shared.Utilities.Lambdas;
using Core.Shared.Utilities.Notifications;
using System.Windows.Threading;

namespace Core.Shared.Presentation.Dialogs
{
  public static class ApplicationBlocker
  {
    /// <summary>
    /// Nesting count per disabled window; a window stays disabled until its count falls to zero.
    /// For example, two Blocks give 2, and the first Unblock leaves the window disabled at 1.
    /// </summary>
    private static Dictionary<Window, int> BlockedWindows { get; } = new Dictionary<Window, int>();
    public static Notification<bool> MainWindowBlocked { get; } = new Notification<bool>(nameof(MainWindowBlocked));

    public static bool IsBlocking => BlockedWindows.Any();

    public static void Block()
    {
      DisableWindows();
    }

    public static void Unblock()
    {
      EnableWindows();
    }

    static void DisableWindows()
    {
      // Without a WPF Application, for example in a non-UI host, Block does nothing.
      if (Application.Current == null)
      {
        return;
      }

      foreach (Window window in Application.Current.Windows)
      {
        if (BlockedWindows.ContainsKey(window))
        {
          BlockedWindows[window]++;
        }
        else
        {
          if (window == Application.Current.MainWindow)
          {
            MainWindowBlocked.RaiseNotificationItf.Raise(true, FunctionPresets.NoStop);
          }

          BlockedWindows.Add(window, 1);
          window.IsEnabled = false;
          window.IsHitTestVisible = false;
          if (window is WindowEx windowEx)
          {
            windowEx.Blocked = true;
          }
        }
      }

      // Synchronously runs a no-op at ContextIdle priority, which returns only after
      // higher-priority work such as the re-render of the disabled windows has been processed.
      Application.Current.Dispatcher.Invoke(ActionPresets.NOOP, DispatcherPriority.ContextIdle);
    }

    static void EnableWindows()
    {
      // ToList takes a snapshot, because entries are removed inside the loop and removing from the
      // dictionary while enumerating its keys would throw.
      foreach (Window window in BlockedWindows.Keys.ToList())
      {
        BlockedWindows[window]--;
        if (BlockedWindows[window] <= 0)
        {
          if (window is WindowEx windowEx)
          {
            windowEx.Blocked = false;
          }
          window.IsHitTestVisible = true;
          window.IsEnabled = true;
          BlockedWindows.Remove(window);
          if (window == Application.Current.MainWindow)
          {
            MainWindowBlocked.RaiseNotificationItf.Raise(false, FunctionPresets.NoStop);
          }
        }
      }

      Application.Current.Dispatcher.Invoke(ActionPresets.NOOP, DispatcherPriority.ContextIdle);
    }
  }
}
