/*
 * Creates rules manager connectors that all share one video thread, built when first needed, and
 * one events object. A stand-alone edge device gets a direct connector over a new Comm aimed at
 * its own IP and port. Otherwise a server connector is made from the manager IP; with no
 * configuration it uses the registry Manager_IP value, or an empty string, and port 0.
 */
using EdgeDeviceConnection;
using LorbeDex;
using CortexAPILib;

namespace CortexAPILib
{
    public static class RulesManagerConnectorFactory
    {
		private static CrtxApiEvents s_DoNothingCrtxApiEvents = new CrtxApiEvents();

        public static IRulesManagerConnector CreateRulesManagerConnector(IEdgeDeviceIdentification iEdgeDeviceConfiguration)
        {
            // Built on first use and reused until CleanUp kills it; the next call after that
            // builds a new one.
            if (s_IVideoThread == null)
            {
                s_IVideoThread = new CrtxApiVideoThread(s_DoNothingCrtxApiEvents);
            }
            if (iEdgeDeviceConfiguration != null)
            {
                if (iEdgeDeviceConfiguration.IsStandAloneDevice)
                {
                    ICommunicationProvider iCommunicationProvider = new Comm(s_DoNothingCrtxApiEvents, null, null, "Rules Manager", MU.enDeviceType.ENDEVICE_EDGE,
                        iEdgeDeviceConfiguration.IP, (int)iEdgeDeviceConfiguration.Port);
                    return new RulesManagerConnectorDirectEdgeDevice(iCommunicationProvider, s_IVideoThread);
                }
                else
                {
                    return new RulesManagerConnectorCortexServer(s_IVideoThread, iEdgeDeviceConfiguration.ManagerIP, iEdgeDeviceConfiguration.Port);
                }
            } else
            {
                object valueFromReistry = string.Empty;
                if (!MU.GetValueFromMateRegistery("Manager_IP", out valueFromReistry))
                {
                    valueFromReistry = string.Empty;
                }
                return new RulesManagerConnectorCortexServer(s_IVideoThread, valueFromReistry.ToString(), 0);
            }
        }

        public static void CleanUp()
        {
            if (s_IVideoThread != null)
            {
                // Killing and clearing it lets a later CreateRulesManagerConnector start a fresh
                // thread.
                s_IVideoThread.kill();
                s_IVideoThread = null;
            }
        }

        private static IVideoThread s_IVideoThread = null;
    }
}
