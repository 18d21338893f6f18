/*
 * Per-session flags shared through the components container; Bootstrap sets applicationType in
 * Awake.
 */
namespace AppTemplateMaxi
{
    public class SessionData
    {
        public Bootstrap.ApplicationType applicationType;
        public bool isFBLogged;
        public bool showDailyLogin;
    }
}
