/*
 * Declares the user record for ttAcpPull terminals, adding group, start and end time, timezone and
 * door authorization fields to the shared user data.
 */
namespace BRIDETOR.BiometricCom.Biometric
{
    public class AcpPullUser : User
    {
        public string Group
        {
            get;
            set;
        }

        public string StartTime
        {
            get;
            set;
        }

        public string EndTime
        {
            get;
            set;
        }

        public int AuthorizeTimezoneId
        {
            get;
            set;
        }

        public int AuthorizeDoorId
        {
            get;
            set;
        }
    }
}
