using System;

namespace LANVINOR.Backend
{
    /// <summary>
    /// The app's one way into the Controller, shared by every screen. Each call is made from a
    /// worker thread and counts as activity, so an idle session can be timed out.
    /// </summary>
    public class SharedBackend
    {
        /// <summary>
        /// How long the app may stay idle before HasTimedOut locks the session.
        /// </summary>
        private static readonly TimeSpan m_timeout = TimeSpan.FromMinutes(10);

        private static readonly SharedBackend m_instance = new SharedBackend();
        public static SharedBackend Instance { get { return m_instance; } }

        private DateTime m_lastActivity = DateTime.Now;
        private object m_lastActivityLock = new object();

        private SharedBackend() { }

        /// <summary>
        /// Controller.Authenticate stores the ids and marks the session active itself.
        /// </summary>
        public enResult LoginUser(string email, string password)
        {
            Touch();
            return Controller.Authenticate(email, password, out string userid, out string sessionid);
        }

        /// <summary>
        /// Returns null when the two entries differ, else the result of creating the PIN.
        /// </summary>
        public enResult? CreatePIN(string first, string second)
        {
            Touch();
            if (first != second)
            {
                return null;
            }

            return Controller.CreateNewPinCode(first);
        }

        public enResult Unlock(string pin)
        {
            Touch();
            return Controller.ActivateSession(pin);
        }

        /// <summary>
        /// Ends the session on the server; the local state is cleared whatever the result.
        /// </summary>
        public enResult Logout()
        {
            return Controller.DestroySession();
        }

        /// <summary>
        /// True once the app has been idle for longer than the timeout. The session is then locked
        /// on the server and keeps its ids, so the PIN unlocks it again.
        /// </summary>
        public bool HasTimedOut()
        {
            lock (m_lastActivityLock)
            {
                if (DateTime.Now - m_lastActivity > m_timeout)
                {
                    Controller.DeactivateSession();
                    return true;
                }

                m_lastActivity = DateTime.Now;
                return false;
            }
        }

        private void Touch()
        {
            lock (m_lastActivityLock)
            {
                m_lastActivity = DateTime.Now;
            }
        }
    }
}
