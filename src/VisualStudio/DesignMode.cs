/*
 * Reports whether code runs inside a designer, working the answer out on first read and caching it
 * in _isInDesignMode for later reads.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;

namespace Core.Shared.Presentation.VisualStudio 
{
    public static class DesignMode
    {
        private static bool? _isInDesignMode;

        public static bool Enabled
        {
            get
            {
                if (_isInDesignMode == null)
                {
                    var prop = DesignerProperties.IsInDesignModeProperty;
                    // The first signal is the default value of the design-mode property's metadata
                    // for FrameworkElement.
                    _isInDesignMode = (bool)DependencyPropertyDescriptor.FromProperty(prop, typeof(FrameworkElement)).Metadata.DefaultValue;

                    // A false answer is overridden when the host process name starts with devenv,
                    // compared ordinally and so case-sensitively.
                    if (!_isInDesignMode.Value && System.Diagnostics.Process.GetCurrentProcess().ProcessName.StartsWith("devenv", StringComparison.Ordinal))
                    {
                        _isInDesignMode = true;
                    }
                }

                return _isInDesignMode.Value;
            }
        }
    }
}
