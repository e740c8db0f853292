using System;
using System.Data.SQLite;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using ZallaNex;

namespace Firmware.Tests
{
    public class SystemTests
    {
        static SystemTests()
        {
            // A path set outside the tests is kept; otherwise the registry folder next to the test
            // binaries is used. It is set before the initializers below run.
            if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry"));
            FileSystem.Initialize();
            SysLog.Initialize();
        }

        [Fact]
        public void SysLogPagesNewestFirstAndDropsEntriesPastTheRetention()
        {
            // Emptied first so the counts below hold only this test's entries.
            SysLog.Clear();
            for (int i = 0; i < 5; i++)
                SysLog.Write(SysLog.LogType.Info, "Test", "entry " + i);
            // An entry written 3 days ago, as the database holds it
            using (SQLiteConnection conn = new SQLiteConnection("data source=" + FileSystem.LOG_DB_NAME))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("INSERT INTO TLog (Time, Type, Module, Msg) VALUES (@t, 3, 'Test', 'old')", conn);
                // The database keeps times as ticks.
                cmd.Parameters.AddWithValue("@t", DateTime.Now.AddDays(-3).Ticks);
                cmd.ExecuteNonQuery();
            }

            // The five entries and the old one.
            Assert.Equal(6, SysLog.LogCount);
            // Newest first: entry 4 is the newest, and this slice holds entries 3 and 2.
            Assert.Equal(new[] { "entry 3", "entry 2" }, SysLog.GetLogs(2, 2).ConvertAll(l => l.msg));

            // With two days' retention, only the entry of three days ago is dropped, leaving 5.
            SysConfig.SetLogMaxDays(2);
            SysLog.DeleteOldEntries();
            Assert.Equal(5, SysLog.LogCount);
            Assert.DoesNotContain(SysLog.GetLogs(0, 10), l => l.msg == "old");
        }

        [Fact]
        public void GatewayChallengeAnswerIsCheckedWithTheKey()
        {
            // Sixteen ASCII bytes make a 128-bit AES key.
            byte[] key = Encoding.ASCII.GetBytes("AUTH_KEY_16CHARS");
            GTWAuthentication.AuthenticationKey = key;
            byte[] challenge = new byte[GTWAuthentication.AUTH_LEN];
            GTWAuthentication.GenerateRandomData(ref challenge, 0);

            // The gateway answers F1 + AES-128(challenge, key)
            byte[] answer = new byte[1 + GTWAuthentication.AUTH_LEN];
            // A one-byte prefix comes before the encrypted challenge, so verification reads from
            // offset 1.
            answer[0] = 0xF1;
            using (Aes aes = Aes.Create())
            {
                // One 16-byte block without padding: ECB needs no IV, and the output stays exactly
                // 16 bytes.
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.CreateEncryptor(key, null).TransformBlock(challenge, 0, 16, answer, 1);
            }
            Assert.True(GTWAuthentication.VerifyAuthenticationData(answer, 1));

            // A single flipped bit in the encrypted part must fail verification.
            answer[5] ^= 1;
            Assert.False(GTWAuthentication.VerifyAuthenticationData(answer, 1));
        }
    }
}
