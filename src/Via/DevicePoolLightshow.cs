/*
 * Presents a DevicePool as a single ILightshow: each brightness or color call is passed through
 * DevicePool.ForEach to the pool's devices.
 */
namespace MuzikaGromche.Via
{
    class DevicePoolLightshow<T> : ILightshow where T : IDevicePoolDelegate, ILightshow
    {
        private readonly DevicePool<T> devicePool;

        public DevicePoolLightshow(DevicePool<T> devicePool)
        {
            this.devicePool = devicePool;
        }

        /// <summary>
        /// A null brightness is forwarded unchanged.
        /// </summary>
        public void SetBrightnessOverride(byte? brightness)
        {
            devicePool.ForEach(d => d.SetBrightnessOverride(brightness));
        }

        public void SetColor(byte hue, byte saturation, byte value)
        {
            devicePool.ForEach(d => d.SetColor(hue, saturation, value));
        }
    }
}
