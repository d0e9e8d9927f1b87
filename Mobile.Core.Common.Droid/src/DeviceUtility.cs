/*
 * Implements IDeviceUtility for Android, passing the emulator check to EmulatorUtility and reading
 * the battery level from the system BatteryManager.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Java.Lang;
using Mobile.Core.Common.Droid.Utility;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid
{
    public class DeviceUtility : IDeviceUtility
    {
        /// <summary>
        /// Returns a bool indicating the device is running in an emulator
        /// </summary>
        /// <returns></returns>
        public bool IsEmulator()
        {
            return EmulatorUtility.IsEmulator();
        }

        public string GetBatteryPercentage()
        {
            var batteryManager = (BatteryManager)Application.Context.GetSystemService(Context.BatteryService);
            // BatteryProperty.Capacity is the remaining charge as a whole percentage, returned as
            // text such as 87 with no percent sign.
            var batteryPercentageString = batteryManager.GetIntProperty((int)BatteryProperty.Capacity).ToString();

            return batteryPercentageString;
        }
    }
}
