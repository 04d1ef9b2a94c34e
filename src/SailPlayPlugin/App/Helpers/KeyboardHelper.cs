/*
 * Shows the host's on-screen keyboard over a plugin window by minimizing the window first and
 * maximizing it afterwards. It returns the entered text, the initial text when the keyboard
 * returns null, or an empty string when showing the keyboard throws.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace SailPlayPlugin.App.Helpers
{
    internal static class KeyboardHelper
    {
        public static string ShowKeyboard(this Resto.Front.Api.UI.IViewManager viewManager, Window window, string title, string initialText, int maxLength = 1000)
        {
            try
            {
                window.Dispatcher.Invoke(() => window.WindowState = WindowState.Minimized);

                return viewManager.ShowKeyboard(title, initialText, false, maxLength) ?? initialText;
            }
            catch (Exception)
            {
                return string.Empty;
            }
            finally
            {
                // Maximize is requested twice: immediately, and again about 0.1 s later from a
                // thread-pool task through the window's dispatcher.
                window.Dispatcher.Invoke(() => window.WindowState = WindowState.Maximized);
                Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(0.1));
                    window.Dispatcher.Invoke(() => window.WindowState = WindowState.Maximized);
                });
            }
        }
    }
}
