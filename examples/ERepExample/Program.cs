using System;
using System.Reflection;
using BRIDETOR.ERep.ErrorIncident;
using BRIDETOR.ERep.Process;

namespace BRIDETOR.ERepExample
{
    /// <summary>
    /// Example of BRIDETOR.ERep: a caught exception becomes an incident that is stored beside the
    /// program (ERepStore) and reported with the dialogs, to the address that ERep.config gives.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                int[] terminals = new int[2];
                terminals[5] = 1;
            }
            catch (Exception ex)
            {
                IncidentProcessor processor = new IncidentProcessor();
                processor.InitDotNetIncident(ex, ApplicationType.atBiometricCom, Assembly.GetExecutingAssembly().GetName(),
                    Environment.UserName, Environment.TickCount / 1000, -1, string.Empty, DatabaseSystem.dsNoDbSystem, string.Empty);
                processor.Process(AppDomain.CurrentDomain.BaseDirectory, true);
            }
        }
    }
}
