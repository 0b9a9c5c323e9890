namespace BRIDETOR.BiometricCom.Biometric
{
    /// <summary>
    /// zkemkeeper terminal user; the SDK keeps at most 23 characters of the name.
    /// </summary>
    public class ZkemKeeperUser : User
    {
        public string Name
        {
            get;
            set;
        }

        public ZKEMKeeperUserPrivilege Privilege
        {
            get;
            set;
        }

        public bool Enabled
        {
            get;
            set;
        }
    }
}
