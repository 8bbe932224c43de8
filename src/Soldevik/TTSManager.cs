/*
 * Thin layer over a SessionManager for sign-in. VerifyUser reports whether both cached tokens are
 * present, and CreateUser runs the blocking browser login and logs an error when it fails.
 * CancelAuthentication stops the local listener that login waits on.
 */
using System.Windows.Controls;
using Serilog;

namespace Soldevik
{
    public class TTSManager
    {
        private readonly SessionManager Session;

        public TTSManager(SessionManager session)
        {
            Globals.LOG_FUNCTION();
            Session = session;
        }

        /// <summary>
        /// Logs at Information when a session exists and at Warning when it does not, then returns
        /// the same flag either way.
        /// </summary>
        public bool VerifyUser()
        {
            Globals.LOG_FUNCTION();
            
            var exists = Session.DoesUserSessionExist();
            
            if (exists)
            {
                Serilog.Log.Information("User Session does exist");
                return exists;
            }
            Serilog.Log.Warning("User Session does not exist");
            return exists;
        }
        public bool CreateUser(string type)
        {
            Globals.LOG_FUNCTION();
            
            bool create = false;

            if (Session.CreateUserSession(type))
            {
                create = true;
            }
            else
            {
                Serilog.Log.Error("CreateUserSessionAsync failed");
            }
            return create;
        }

        public void CancelAuthentication()
        {
            Globals.LOG_FUNCTION();
            Session.AbortSessionCreation();
        }
    }
}
