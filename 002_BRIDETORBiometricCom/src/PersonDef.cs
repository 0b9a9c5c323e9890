/*
 * Holds one person's id, name, card number and privilege and turns them into terminal user
 * records. CreateUser builds a ZkemKeeperUser or AcpPullUser for a TerminalType, UpdateUser copies
 * the fields onto an existing record, and IsSame compares the person with a record read from a
 * terminal.
 */
using System;
using BRIDETOR.BiometricCom.Biometric;

namespace BRIDETOR.BiometricCom
{
    public class PersonDef
    {
        public int id;
        public string name;
        private string cardNumber;
        /// <summary>
        /// The Privilege setter accepts only 0 or 1; the field starts at 0.
        /// </summary>
        private byte privilege;

        public string CardNumber
        {
            get { return cardNumber; }
        }

        public byte Privilege
        {
            get { return privilege; }
            set
            {
                switch (value)
                {
                    case 0:
                    case 1:
                        this.privilege = value;
                        break;

                    default:
                        throw new ApplicationException(string.Format("Invalid privilege level [{0}].", value));
                }
            }
        }

        public ZKEMKeeperUserPrivilege PrivilegeZKEM
        {
            get
            {
                // Maps 0 to CommonUser and 1 to SuperAdmin; any other value falls back to
                // CommonUser.
                switch (privilege)
                {
                    case 0:
                        return ZKEMKeeperUserPrivilege.CommonUser;

                    case 1:
                        return ZKEMKeeperUserPrivilege.SuperAdmin;
                }

                return ZKEMKeeperUserPrivilege.CommonUser;
            }
        }

        public bool SetCardNumber(string card)
        {
            long val;

            // long.TryParse rejects empty or non-numeric text and leaves the stored number
            // unchanged; a parsed value is reformatted, so "00123" is stored as "123".
            if (long.TryParse(card, out val) == false)
            {
                return false;
            }

            cardNumber = val.ToString();

            return true;
        }

        public User CreateUser(TerminalType tt)
        {
            User user;

            switch (tt)
            {
                case TerminalType.ttZkemKeeper:
                    user = new ZkemKeeperUser();
                    user.Password = string.Empty;
                    (user as ZkemKeeperUser).Name = name;
                    (user as ZkemKeeperUser).Enabled = true;
                    (user as ZkemKeeperUser).Privilege = PrivilegeZKEM;
                    break;

                case TerminalType.ttAcpPull:
                    user = new AcpPullUser();

                    // Every ACP user gets these fixed field values as they stand.
                    user.Password = "10";
                    (user as AcpPullUser).Group = "0";
                    (user as AcpPullUser).StartTime = "0";
                    (user as AcpPullUser).EndTime = "0";
                    (user as AcpPullUser).AuthorizeTimezoneId = 5;
                    (user as AcpPullUser).AuthorizeDoorId = 15;
                    break;

                default:
                    throw new ApplicationException("Invalid terminal type.");
            }

            // Id and card are set after the switch so both user kinds get them; a card number that
            // was never set stays null.
            user.Id = id;
            user.CardNumber = cardNumber;

            return user;
        }

        public void UpdateUser(TerminalType tt, User user)
        {
            user.Id = id;
            user.CardNumber = cardNumber;

            switch (tt)
            {
                case TerminalType.ttZkemKeeper:
                    (user as ZkemKeeperUser).Name = name;
                    (user as ZkemKeeperUser).Privilege = PrivilegeZKEM;
                    break;

                // For ACP users only Id and card are updated; the other fields keep the values the
                // record already had.
                case TerminalType.ttAcpPull:
                    break;
            }
        }

        public bool IsSame(User user)
        {
            if (user is ZkemKeeperUser)
            {
                return IsSame(user as ZkemKeeperUser);
            }

            if (user is AcpPullUser)
            {
                return IsSame(user as AcpPullUser);
            }

            // Any other user class throws instead of returning false.
            throw new ApplicationException("Invalid user class.");
        }

        public bool IsSame(ZkemKeeperUser user)
        {
            string n = name;

            // Toto je hack. SDK orezava mena na 23 znakov.
            if (n.Length > 23)
            {
                n = n.Substring(0, 23);
            }

            // A 30-character name compares only its first 23 characters; privilege goes through
            // PrivilegeZKEM, so a stored 1 must match SuperAdmin.
            return (id == user.Id && n == user.Name && cardNumber == user.CardNumber && PrivilegeZKEM == user.Privilege);
        }

        public bool IsSame(AcpPullUser user)
        {
            // ACP records match on Id and card number alone.
            return (id == user.Id && cardNumber == user.CardNumber);
        }
    }
}
