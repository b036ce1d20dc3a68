/*
 * Maps a DeviceType to the raw bytes of a matching Windows icon for image bindings, in one
 * direction only. The five icons are loaded from resources once, when the type is initialised, and
 * the same arrays are returned to every binding.
 */
using System;
using System.Globalization;
using Core.Shared.Interfaces.MediaService.Models;
using Core.Shared.Utilities.Resources;
using System.Windows.Data;

namespace Core.Shared.Presentation.Converters
{
    public sealed class DeviceTypeToIconConverter : IValueConverter
    {
        private static byte[] WindowsDeviceIcon { get; } = ResourceLoader.LoadBytes("WindowsDevice.ico");
        private static byte[] WindowsCDDeviceIcon { get; } = ResourceLoader.LoadBytes("WindowsCDDevice.ico");
        private static byte[] WindowsNetworkDeviceIcon { get; } = ResourceLoader.LoadBytes("WindowsNetworkDevice.ico");
        private static byte[] WindowsUSBDeviceIcon { get; } = ResourceLoader.LoadBytes("WindowsUSBDevice.ico");
        private static byte[] WindowsZipIcon { get; } = ResourceLoader.LoadBytes("WindowsZipIcon.ico");

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Input that is not a DeviceType, and unmapped members, return UnsetValue, so the
            // binding uses its FallbackValue or the target's default.
            if (!(value is DeviceType deviceType))
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            switch (deviceType)
            {
                case DeviceType.CD:
                    return WindowsCDDeviceIcon;
                case DeviceType.Hard:
                    return WindowsDeviceIcon;
                // Local and wide-area network devices share the network icon.
                case DeviceType.LanArea:
                    return WindowsNetworkDeviceIcon;
                case DeviceType.WanArea:
                    return WindowsNetworkDeviceIcon;
                case DeviceType.USB:
                    return WindowsUSBDeviceIcon;
                case DeviceType.Zip:
                    return WindowsZipIcon;
                default:
                    return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so the converter only suits one-way bindings.
            throw new NotSupportedException();
        }
    }
}
