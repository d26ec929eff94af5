/*
 * Logs on a Windows account through advapi32 LogonUser and impersonates it on the current thread.
 * Callers call Logon, which stores the resulting token in _tokenHandle, then Impersonate, and
 * finally Revert or Dispose. Dispose undoes an active impersonation and then closes the token with
 * CloseHandle. The token handle can also be read or replaced through TokenHandle.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace GARLAVEX.RetailFramework
{
    public enum LogonType
    {
        /// <summary>
        /// With a new-credentials logon, the token keeps the caller's local identity and uses the
        /// given credentials only for outbound network connections.
        /// </summary>
        LOGON32_LOGON_NEW_CREDENTIALS = 9
    }

    public enum LogonProvider
    {
        LOGON32_PROVIDER_DEFAULT = 0
    }

    public class ImpersonationContext: IDisposable
    {
        #region Pinvoke 

        [DllImport("advapi32.dll")]
        public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        [DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetLastError();

        #endregion

        #region construction

        public ImpersonationContext()
        {
            _tokenHandle = IntPtr.Zero;
            _impersonatedUser = null;
        }

        #endregion

        #region internal data

        private IntPtr _tokenHandle;
        private WindowsImpersonationContext _impersonatedUser;

        #endregion

        #region public properties
        public IntPtr TokenHandle
        {
            get { return this._tokenHandle; }
            set { this._tokenHandle = value; }
        }

        #endregion

        #region public methods

        public bool Logon(string user, string domain, string password)
        {
            bool ret;
            // Any exception from the call is reported as false, the same as a failed logon.
            try
            {
                ret = LogonUser(
                                    user,
                                    domain,
                                    password,
                                    (int)LogonType.LOGON32_LOGON_NEW_CREDENTIALS,
                                    (int)LogonProvider.LOGON32_PROVIDER_DEFAULT,
                                    ref this._tokenHandle
                            );
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        public void Impersonate()
        {
            // Logon must have succeeded first so that _tokenHandle holds a valid token for the
            // WindowsIdentity.
            using (WindowsIdentity wid = new WindowsIdentity(this._tokenHandle))
            {
                WindowsPrincipal p = new WindowsPrincipal(wid);

                this._impersonatedUser = wid.Impersonate();
            }
        }

        public void Revert()
        {
            // Undo returns the thread to the identity it had before Impersonate was called.
            this._impersonatedUser.Undo();
            this._impersonatedUser = null;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // The impersonation is reverted before the token is closed, so the thread is not left
            // running as the account whose handle is being released.
            if (this._impersonatedUser != null)
            {
                Revert();
            }
            if (this._tokenHandle != IntPtr.Zero)
            {
                CloseHandle(this._tokenHandle);
                // Zeroing the field makes a second Dispose skip CloseHandle.
                this._tokenHandle = IntPtr.Zero;
            }
        }

        #endregion

        #endregion
    }

}
