/*
 * Drives a ZKEM terminal through the zkemkeeper COM SDK, with two flags that enforce a call order.
 * Writes and RefreshData are allowed only while the device is disabled, and each write marks a
 * pending refresh that blocks EnableDevice, RestartDevice, PowerOffDevice and disconnecting.
 * Disconnecting also throws while the device is disabled, so the sequence is DisableDevice,
 * writes, RefreshData, EnableDevice, then disconnect. ReadUserList disables the device for the
 * read and restores the earlier state afterwards.
 */
using System;

namespace BRIDETOR.BiometricCom.Biometric
{
    /// <summary>
    /// Privilege constants definitions
    /// </summary>
    public enum ZKEMKeeperUserPrivilege
    {
        CommonUser = 0,
        Enroller = 1,
        Admin = 2,
        SuperAdmin = 3
    }

    public class ZkemKeeperTerminal : Terminal
    {
        private const int dwMachineNumber = 1;
        private zkemkeeper.CZKEMClass zkTerminal;
        /// <summary>
        /// Cleared on connect and changed otherwise only when the SDK enable or disable call
        /// reports success.
        /// </summary>
        private bool isDisabled;
        /// <summary>
        /// Set by every write and cleared only by RefreshData.
        /// </summary>
        private bool needDataRefresh;

        public ZkemKeeperTerminal()
            : base()
        {
            zkTerminal = new zkemkeeper.CZKEMClass();
            Port = 4370;
            isDisabled = false;
            needDataRefresh = false;
        }

        public bool IsDisabled
        {
            get { return isDisabled; }
        }

        public bool NeedDataRefresh
        {
            get { return needDataRefresh; }
        }

        protected override bool ConnectInternal()
        {
            // A successful connect enables the device and clears the flag, so a device left
            // disabled by an earlier session starts out enabled.
            if (zkTerminal.Connect_Net(IPAddress, Port))
            {
                zkTerminal.EnableDevice(dwMachineNumber, true);
                isDisabled = false;
                return true;
            }
            return false;
        }

        protected override void DisconnectInternal()
        {
            // Both checks throw before the SDK Disconnect runs, so a pending refresh or a disabled
            // device keeps the connection open.
            CheckDataRefresh();

            if (IsDisabled == true)
            {
                throw new ApplicationException("Terminal is still disabled. Use EnableDevice() method before disconnecting.");
            }

            zkTerminal.Disconnect();
        }

        public void PlayVoiceByIndex(int idx)
        {
            CheckConnection();
            zkTerminal.PlayVoiceByIndex(idx);
        }

        public void Beep(int delay)
        {
            CheckConnection();
            // The argument is scaled by 100 before reaching the SDK, e.g. 5 becomes 500.
            zkTerminal.Beep(delay * 100);
        }

        public override UserList ReadUserList()
        {
            CheckConnection();

            UserList users = new UserList();

            // Remembered so that the finally block re-enables only a device this call disabled; a
            // caller that had already disabled it stays in control.
            bool wasDisabled = IsDisabled;

            DisableDevice();

            try
            {
                zkTerminal.ReadAllUserID(dwMachineNumber);

                string dwEnrollNumber, Name, Password;
                int Privilege;
                bool Enabled;

                // Loops until SSR_GetAllUserInfo returns false; the card number is fetched right
                // after each record, so it belongs to that record.
                while (zkTerminal.SSR_GetAllUserInfo(dwMachineNumber, out dwEnrollNumber, out Name, out Password, out Privilege, out Enabled))
                {
                    ZkemKeeperUser user = new ZkemKeeperUser();

                    // int.Parse throws FormatException for a non-numeric enroll number, which ends
                    // the read, but the finally block still restores the enabled state.
                    user.Id = int.Parse(dwEnrollNumber);
                    user.Name = Name;
                    user.Password = Password;
                    user.Privilege = (ZKEMKeeperUserPrivilege)Privilege;
                    user.Enabled = Enabled;

                    string card;
                    zkTerminal.GetStrCardNumber(out card);
                    // A card value of "0" is stored as an empty string.
                    if (card == "0")
                    {
                        card = string.Empty;
                    }

                    user.CardNumber = card;

                    users.Add(user);
                }
            }
            finally
            {
                if (wasDisabled == false)
                {
                    EnableDevice();
                }
            }

            return users;
        }

        public override bool CreateUser(User user)
        {
            CheckConnection();
            CheckDisabledState();

            ZkemKeeperUser u = user as ZkemKeeperUser;

            // The privilege is sent as its integer value, e.g. SuperAdmin as 3.
            int Privilege = (int)u.Privilege;

            // The card number is set before SSR_SetUserInfo, just as on the read side
            // GetStrCardNumber follows each record.
            zkTerminal.SetStrCardNumber(u.CardNumber);

            bool ret = zkTerminal.SSR_SetUserInfo(dwMachineNumber, u.Id.ToString(), u.Name, u.Password, Privilege, u.Enabled);
            // Marked even when the SDK call returned false.
            needDataRefresh = true;

            return ret;
        }

        public override bool UpdateUser(User user)
        {
            // Uses the same write path as creation, including the disabled-state check and the
            // pending-refresh mark.
            return CreateUser(user);
        }

        public override bool DeleteUser(int userId)
        {
            CheckConnection();
            CheckDisabledState();

            bool ret = zkTerminal.SSR_DeleteEnrollData(dwMachineNumber, userId.ToString(), 12);
            needDataRefresh = true;

            return ret;
        }

        public bool DeleteAllUsers()
        {
            CheckConnection();
            CheckDisabledState();

            bool ret = zkTerminal.ClearData(dwMachineNumber, 5);
            needDataRefresh = true;

            return ret;
        }

        public bool DisableDevice()
        {
            CheckConnection();

            if (isDisabled == true)
            {
                return true;
            }

            if (zkTerminal.EnableDevice(dwMachineNumber, false))
            {
                isDisabled = true;

                return true;
            }

            return false;
        }

        public bool EnableDevice()
        {
            CheckConnection();

            if (isDisabled == false)
            {
                return true;
            }

            // Re-enabling with unrefreshed writes throws, so RefreshData has to come first.
            CheckDataRefresh();

            if (zkTerminal.EnableDevice(dwMachineNumber, true))
            {
                isDisabled = false;

                return true;
            }

            return false;
        }

        public bool RestartDevice()
        {
            CheckConnection();
            CheckDataRefresh();

            return zkTerminal.RestartDevice(dwMachineNumber);
        }

        public bool PowerOffDevice()
        {
            CheckConnection();
            CheckDataRefresh();

            return zkTerminal.PowerOffDevice(dwMachineNumber);
        }

        public bool RefreshData()
        {
            CheckConnection();
            CheckDisabledState();

            // Cleared before the SDK call, so the flag is false even when RefreshData returns
            // false.
            needDataRefresh = false;

            return zkTerminal.RefreshData(dwMachineNumber);
        }

        private void CheckDisabledState()
        {
            if (IsDisabled == false)
            {
                throw new ApplicationException("Terminal is not disabled. Use DisableDevice() method.");
            }
        }

        private void CheckDataRefresh()
        {
            if (NeedDataRefresh == true)
            {
                throw new ApplicationException("Data refresh was not performed. Use RefreshData() method before disconnecting.");
            }
        }
    }
}
