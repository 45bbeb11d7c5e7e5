/*
 * Runs a background loop that every 3 seconds scans the devices from IGetDevicesData. It stops the
 * connection of the first device whose last timestamp is older than a timeout. The timeout is the
 * wan_timeout registry value in seconds when that is a positive integer, and 40 seconds otherwise.
 */
using System;
using System.Threading;
using EdgeDeviceConnection;
using LorbeDex;

namespace CortexAPILib
{
    /// <summary>
    /// Thread checking that the device connections are alive.
    /// </summary>
    internal class ConnectionMonitorStandAlone : MyThread.CThread
    {
        private const int mMIN_SLEEP=3000 ;// 3 seconds sleep between each check
        private ILogger mLogger;
        private IGetDevicesData mIGetDeviceData;
        private TimeSpan mTimeOut;
        private int mSleepTime=mMIN_SLEEP;
        private IStopDeviceDataAtIndex mIStopDevice;

        /**
         * constructor for thread checking connections they are allive.
         */
        public ConnectionMonitorStandAlone(ILogger iLogger, IGetDevicesData iGetDeviceData,
                    IStopDeviceDataAtIndex iStopDevice) {
            mIGetDeviceData = iGetDeviceData;
            mLogger = iLogger;
            mIStopDevice = iStopDevice;

            object valueFromRegistry;
            bool bWanTimeoutSet = false;
            int wan_timeout = 0;
            // A missing, non-numeric, zero or negative value leaves the 40 second default.
            if (MU.GetValueFromMateRegistery("wan_timeout", out valueFromRegistry) && valueFromRegistry != null)
            {
                if (Int32.TryParse(valueFromRegistry.ToString(), out wan_timeout) && wan_timeout > 0)
                {
                    bWanTimeoutSet = true;
                }
            }
            if (!bWanTimeoutSet)
            {
                wan_timeout = 40;
            }
            mTimeOut = new TimeSpan(0, 0, wan_timeout);
            
        }

        /// <summary>
        /// Null or inactive devices never count as dead. With a 40 s timeout, a device last stamped
        /// 41 s ago in UTC is dead and one stamped 39 s ago is not.
        /// </summary>
        public static bool IsDeviceDataDead(DeviceData deviceData, TimeSpan timeOut) {
            if (null==deviceData) {
                return false ;
            } else if (CrtxApiTypes.DeviceState.Inactive==deviceData.State) {
                return false ;
            } else if (DateTime.UtcNow - deviceData.lastTimeStamp > timeOut) {
                return true ;
            }
            return false ;
        }

        /**
         *  Thread Main to execute the HB Thread.
         */
        protected override void ThreadMain() {
            SetThreadPriority(1) ;
            // The loop runs until kill clears mRunning. An exception skips the sleep and retries at once.
            while (mRunning) {
                try
                {
                    foreach (DeviceData deviceData in mIGetDeviceData.DevicesData)
                    {
                        if (IsDeviceDataDead(deviceData, mTimeOut))
                        {
                            // Only the first dead device found is stopped in each pass; any others
                            // are handled on later passes.
                            mIStopDevice.StopServiceAtConnectionID(deviceData.connectionID, false);
                            break;
                        }
                    }
                    Thread.Sleep(mSleepTime);
                }
                catch (Exception e)
                {
                    MU.DebugOut("ConnectionMonitorStandAlone got exception in threadmain", e);
                }
            }
        }
    }
}
