/*
 * Returns the resource dictionary to read theme resources from: the running application's
 * resources, or a shared fallback that merges the library's default theme when no application
 * exists.
 */
using System;
using System.Windows;

namespace Core.Shared.Presentation.Themes
{
    public static class CurrentTheme
    {
        private static readonly ResourceDictionary DefaultTheme = new ResourceDictionary
        {
            MergedDictionaries =
            {
                new ResourceDictionary
                {
                    Source = new Uri(@"pack://application:,,,/Core.Shared.Presentation;component/Themes/Default/DefaultTheme.xaml")
                }
            }
        };
        public static ResourceDictionary Resources
        {
            get
            {
                if (Application.Current == null)
                {
                    // The fallback is built once, so every call made without an application
                    // returns the same instance.
                    return DefaultTheme;
                }

                return Application.Current.Resources;
            }

        }
    }
}
