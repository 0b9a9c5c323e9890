/*
 * Pairs a terminal's type and IP address with a person list that starts out empty.
 */
using BRIDETOR.BiometricCom.Biometric;

namespace BRIDETOR.BiometricCom
{
    public class TerminalDef
    {
        public TerminalType terminalType;
        public string terminalIP;
        public PersonList personList;

        public TerminalDef()
        {
            personList = new PersonList();
        }
    }
}
