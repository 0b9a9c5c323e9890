using System.Data;
using LanleDex;
using MySql.Data.MySqlClient;
using Xunit;

namespace BRIDETOR.Tests.LanleDex
{
    // The rules under the PUSH jobs: Machine against MariaDB, and funkcie.spustiQuery.
    public class MachineTests : IClassFixture<LanleDexService>
    {
        private readonly string sn = LanleDexService.NewSN();

        public MachineTests(LanleDexService svc) { }

        private int Count()
        {
            return LanleDexService.Query("SELECT * FROM machines WHERE SN=@sn", sn).Rows.Count;
        }

        [Fact]
        public void UpdateDB_InsertsOrUpdatesBySN_AndNullColumnsKeepTheDefaults()
        {
            var m = new Machine(sn) { DevName = "Vchod 'A'", Delay = 10, MaxPackageSize = 4096 };
            Assert.True(m.updateDB());
            m.DevName = "Vchod B";
            Assert.True(m.updateDB());
            Assert.Equal(1, Count());
            Assert.Equal("Vchod B", Machine.GetMachine(sn).DevName);
            Assert.Equal(1, Machine.FindMachine(sn));

            LanleDexService.Query("UPDATE machines SET DevName=NULL, Delay=NULL, MaxPackageSize=NULL, Stamp=NULL WHERE SN=@sn", sn);
            var back = Machine.GetMachine(sn);
            Assert.Equal(new object[] { "", 0, 1024, "" }, new object[] { back.DevName, back.Delay, back.MaxPackageSize, back.Stamp });

            Assert.True(m.deleteDB());
            Assert.Null(Machine.GetMachine(sn));
            Assert.False(new Machine { SN = null }.updateDB());
        }

        [Fact]
        public void GetMachine_RemovesDuplicates_AndUpdateDBThenMakesOneRow()
        {
            new Machine(sn).addDB();
            new Machine(sn).addDB();
            Assert.Equal(2, Machine.FindMachine(sn));

            Assert.Null(Machine.GetMachine(sn));
            Assert.Equal(0, Count());
            new Machine(sn).updateDB();
            Assert.Equal(1, Count());
        }

        [Fact]
        public void UpdateStamp_WritesExactlyTheChosenColumn()
        {
            new Machine(sn) { Stamp = "1", OpStamp = "2", PhotoStamp = "3" }.updateDB();

            Assert.True(Machine.updateStamp("42", Machine.OP_STAMP, sn));
            Assert.False(Machine.updateStamp("99", 7, sn));
            DataRow row = LanleDexService.Row(sn);
            Assert.Equal(new object[] { "1", "42", "3" }, new[] { row["Stamp"], row["OpStamp"], row["PhotoStamp"] });

            Assert.Equal(1, Machine.UpdateSessionIDBySN("S-1", sn));
            Assert.Equal("S-1", LanleDexService.Row(sn)["SessionID"]);
        }

        [Fact]
        public void SpustiQuery_RetriesEachFailingQuery_FifteenTimes_ThenThrows()
        {
            LanleDexService.Query("CREATE TABLE IF NOT EXISTS retry_probe (x INT)");
            LanleDexService.Query("DELETE FROM retry_probe");

            // Each attempt inserts a row before its second statement fails; the next query has its own retries.
            for (int i = 0; i < 2; i++)
                Assert.Throws<MySqlException>(() => new funkcie().spustiQuery("INSERT INTO retry_probe VALUES (1); SELECT * FROM no_such_table"));

            Assert.Equal(32L, LanleDexService.Query("SELECT COUNT(*) FROM retry_probe").Rows[0][0]);
            LanleDexService.Query("DROP TABLE retry_probe");
            Assert.Equal(1, new funkcie().spustiQuery("SELECT 1").Rows.Count);
        }
    }
}
