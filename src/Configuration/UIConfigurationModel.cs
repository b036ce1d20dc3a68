/*
 * Adds a UI section to the configuration model, which holds window placement, rendering and
 * instance settings; its defaults apply when no configuration file loads.
 */
using Core.Shared.Interfaces.Configuration;
using System.Windows;
using System.Windows.Interop;

namespace Core.Shared.Presentation.Configuration
{
    public class UIConfigurationModel : ConfigurationModel
    {
        #region Properties

        public UIConfiguration UI { get; set; } = new UIConfiguration();

        #endregion
    }

    public sealed class UIConfiguration
    {
        #region Properties

        /// <summary>
        /// A maximized window is the default, with Bounds giving the restored 1280 by 1024
        /// rectangle at the origin.
        /// </summary>
        public Core.Shared.Interfaces.Windows.WindowState WindowState { get; set; } = Core.Shared.Interfaces.Windows.WindowState.Maximized;

        public Rect Bounds { get; set; } = new Rect(0, 0, 1280, 1024);

        public Size MinimumSize { get; set; } = new Size(500, 500);

        public bool TopMost { get; set; }

        public double ZoomFactor { get; set; } = 1.0;

        public bool BlurBackgroundWhenDisabled { get; set; }

        /// <summary>
        /// Applied only when the process runs neither virtual nor remote; otherwise software
        /// rendering is forced regardless of this value.
        /// </summary>
        public RenderMode ProcessRenderMode { get; set; }

        /// <summary>
        /// When false, a second process that fails single-instance registration exits with code 1.
        /// </summary>
        public bool AllowMultipleInstances { get; set; }

        #endregion
    }
}
