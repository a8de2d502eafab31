/*
 * Wraps one native agent object in a managed class. The constructor gets a handle from
 * CreateSecurityAgent. Each public method passes that handle, plus its own arguments, to a Cdecl
 * export of the same native library. Dispose or the finalizer hands the handle back to
 * DisposeSecurityAgent. The handle field is the only state the members share, so calls are
 * expected to come between construction and disposal.
 */
using System;
using System.Runtime.InteropServices;

namespace elviNo
{
    public class lanleVoSecurityAgent : IDisposable
    {
        /// <summary>
        /// Holds the handle from CreateSecurityAgent. Dispose sets it to IntPtr.Zero after release,
        /// and that zero is what keeps DisposeSecurityAgent from running twice.
        /// </summary>
        private IntPtr m_pNativeObject;

        /// <summary>
        /// EntryPoint is given only for the create and dispose exports; every other import binds by
        /// its own method name.
        /// </summary>
        [DllImport("veldezo.dll", EntryPoint = "CreateSecurityAgent", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateSecurityAgent();

        [DllImport("veldezo.dll", EntryPoint = "DisposeSecurityAgent", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DisposeSecurityAgent(IntPtr pObject);

        /// <summary>
        /// The bool return uses default P/Invoke marshalling, which reads a 4-byte native BOOL, so
        /// any nonzero result comes back as true. String parameters use the default ANSI
        /// marshalling.
        /// </summary>
        [DllImport("veldezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool start(IntPtr pObject, string version, string outsideNetworkIp, int blockOnCommunicationFailure, int validateSsl, string sslCertificateDirectory, string sslCaFilePath, string blockPageHost,
            string computerName, string hid, string username, string groups, string gatewayHost, int gatewayPort, int gatewaySslPort, string securityKey, int enforceSafeSearch,
            int bypassLocalDestinations, int urlCacheSize, int cacheExpirationMinutes, int enableCleanImageSearch, int useHttpTunneling, int useSslCompatability, int outlook365Bypass, int webExBypass,
            int alwaysLocal, int localSslAgent, string localGatewayHost, int localGatewayPort, int localGatewaySslPort, string localHostSecurityKey, int useSsl, int enableIpv6, string runtimeMode, int computerOverridesUser, int logLevel, int enforceTrafficThroughGateway, string additionalGatewaySubnets, string additionalProxyBypass, int encryptionRegistration);

        [DllImport("veldezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void stop(IntPtr pObject);

        [DllImport("veldezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void userSessionSwitched(IntPtr pObject);

        [DllImport("veldezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void updateMobileStatus(IntPtr pObject, int isMobile);

        [DllImport("veldezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void updateUsername(IntPtr pObject, string username);

        [DllImport("veldezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void updateGroups(IntPtr pObject, string groups);

        [DllImport("veldezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void createVpnEntry(IntPtr pObject, string entryName, string server, string username, string password, int type);

        /// <summary>
        /// The native int result is passed back to the caller unchanged; nothing here interprets
        /// it.
        /// </summary>
        [DllImport("veldezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int dialVpnEntry(IntPtr pObject, string entryName, int connect);

        [DllImport("veldezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int isVpnEntryActive(IntPtr pObject, string entryName);


        /// <summary>
        /// Allocates the native object once per instance, and every later call on this instance
        /// reuses that handle.
        /// </summary>
        public lanleVoSecurityAgent()
        {
            m_pNativeObject = CreateSecurityAgent();
        }

        /// <summary>
        /// Passing true lets the shared Dispose method also suppress finalization once the handle
        /// is released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Both Dispose and the finalizer run this. It releases the handle only if it is still
        /// nonzero, then clears it, so a second Dispose or a later finalizer run does nothing
        /// native.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (m_pNativeObject != IntPtr.Zero)
            {
                DisposeSecurityAgent(m_pNativeObject);
                m_pNativeObject = IntPtr.Zero;
            }
            // From the finalizer bDisposing is false, and suppressing finalization there would be
            // pointless, so only the explicit path does it.
            if (bDisposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Backstop for callers that never call Dispose. It runs on the finalizer thread and
        /// releases the native object through the same path.
        /// </summary>
        ~lanleVoSecurityAgent()
        {
            Dispose(false);
        }

        /// <summary>
        /// The public start has the same name as the extern start. The call inside still resolves
        /// to the extern because its first argument is the IntPtr handle, which this overload
        /// lacks.
        /// </summary>
        public bool start(string version, string outsideNetworkIp, int blockOnCommunicationFailure, int validateSsl, string sslCertificateDirectory, string sslCaFilePath, string blockPageHost,
            string computerName, string hid, string username, string groups, string gatewayHost, int gatewayPort, int gatewaySslPort, string securityKey, int enforceSafeSearch,
            int bypassLocalDestinations, int urlCacheSize, int cacheExpirationMinutes, int enableCleanImageSearch, int useHttpTunneling, int useSslCompatability, int outlook365Bypass, int webExBypass,
            int alwaysLocal, int localSslAgent, string localGatewayHost, int localGatewayPort, int localGatewaySslPort, string localHostSecurityKey, int useSsl, int enableIpv6, string runtimeMode, int computerOverridesUser, int logLevel, int enforceTrafficThroughGateway, string additionalGatewaySubnets, string additionalProxyBypass, int encryptionRegistration)
        {
            // P/Invoke binds arguments by position, not name, so this order must match
            // the native export exactly. Swapping two ints or two strings still compiles.
            return start(m_pNativeObject, version, outsideNetworkIp, blockOnCommunicationFailure, validateSsl, sslCertificateDirectory, sslCaFilePath, blockPageHost,
                computerName, hid, username, groups, gatewayHost, gatewayPort, gatewaySslPort, securityKey, enforceSafeSearch,
                bypassLocalDestinations, urlCacheSize, cacheExpirationMinutes, enableCleanImageSearch, useHttpTunneling, useSslCompatability, outlook365Bypass, webExBypass,
                alwaysLocal, localSslAgent, localGatewayHost, localGatewayPort, localGatewaySslPort, localHostSecurityKey, useSsl, enableIpv6, runtimeMode, computerOverridesUser, logLevel, enforceTrafficThroughGateway, additionalGatewaySubnets, additionalProxyBypass, encryptionRegistration);
        }

        /// <summary>
        /// Resolves to the extern stop because of the IntPtr argument. Without it, the call would
        /// recurse into this method.
        /// </summary>
        public void stop()
        {
            stop(m_pNativeObject);
        }

        /// <summary>
        /// Public name differs from the export; it forwards to userSessionSwitched with no
        /// arguments beyond the handle.
        /// </summary>
        public void userSessionChanged()
        {
            userSessionSwitched(m_pNativeObject);
        }

        /// <summary>
        /// Forwards to updateUsername. The string reaches the native side as given, with no checks
        /// here.
        /// </summary>
        public void setUsername(string username)
        {
            updateUsername(m_pNativeObject, username);
        }

        public void setGroups(string groups)
        {
            updateGroups(m_pNativeObject, groups);
        }

        /// <summary>
        /// Same-name overload as the extern; the handle argument picks the native import.
        /// </summary>
        public void updateMobileStatus(int isMobile)
        {
            updateMobileStatus(m_pNativeObject, isMobile);
        }

        /// <summary>
        /// All five values, the password included, are marshalled as given. type is an int whose
        /// meaning is set only by the native side.
        /// </summary>
        public void createVpnEntry(string entryName, string server, string username, string password, int type)
        {
            createVpnEntry(m_pNativeObject, entryName, server, username, password, type);
        }

        public int dialVpnEntry(string entryName, int connect)
        {
            // connect is an int flag passed straight through, and the native int result is
            // returned unchanged.
            return dialVpnEntry(m_pNativeObject, entryName, connect);
        }

        public int isVpnEntryActive(string entryName)
        {
            // Returns the native int as-is; the caller decides how to read it.
            return isVpnEntryActive(m_pNativeObject, entryName);
        }

    }
}
