namespace BRIDETOR.BiometricCom.Biometric
{
    /// <summary>
    /// A user as a terminal keeps it: its id (enroll number or Pin), card number and password.
    /// </summary>
    public class User
    {
        public int Id
        {
            get;
            set;
        }

        public string CardNumber
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }
    }
}
