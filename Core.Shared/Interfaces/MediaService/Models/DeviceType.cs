/*
 * Kinds of device that the media service models tell apart.
 */
namespace Core.Shared.Interfaces.MediaService.Models
{
    public enum DeviceType
    {
        CD,
        Hard,
        LanArea,
        WanArea,
        USB,
        Zip
    }
}
