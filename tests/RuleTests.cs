/*
 * Tests of the platform API helpers: how a gateway answer is reduced to data, a message or null;
 * the MD5 request signature; AES round trips; and layui paging of a DataTable.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PrisaLio.API;
using PrisaLio.API.UploadTask;
using Xunit;

namespace PrisaLio.Tests
{
    public class RuleTests
    {
        [Fact]
        public void HandleGivesDataOnCodeZeroMessageOnFailureAndNullOtherwise()
        {
            // Code "0" gives the data member as JSON text, and "-1" gives the message. Any other
            // code, or text that is not JSON, gives null.
            Assert.Equal("{\"requestSerialNo\":\"7\"}", ResultProcessing.Handle("{\"code\":\"0\",\"message\":\"ok\",\"data\":{\"requestSerialNo\":\"7\"}}"));
            Assert.Equal("gateway down", ResultProcessing.Handle("{\"code\":\"-1\",\"message\":\"gateway down\"}"));
            Assert.Null(ResultProcessing.Handle("{\"code\":\"101\",\"message\":\"missing\"}"));
            Assert.Null(ResultProcessing.Handle("not json"));
        }

        [Fact]
        public void SignatureIsUpperMd5OfTheFieldsInOrder()
        {
            var request = new SignModel { token = "t", provider = "p", timestamp = "2020-01-02 03:04:05", body = "{}" };
            // The expected input is the token value, then name-value pairs in alphabetical name
            // order, then the token value again. With token "t", the string starts with "t" and
            // ends with "tokentt".
            var hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("tbody{}providerptimestamp2020-01-02 03:04:05tokentt"));
            // The signature is two uppercase hex digits per hash byte.
            Assert.Equal(string.Concat(hash.Select(b => b.ToString("X2"))), SignAlgorithm.GetMD5Sign(request));
        }

        [Fact]
        public void AesEncryptRoundTripsThroughDecrypt()
        {
            var cipher = AesEncryption.Encrypt("440101199001011234", "0123456789abcdef", CipherMode.CBC);
            Assert.NotEqual("440101199001011234", cipher);
            Assert.Equal("440101199001011234", AesEncryption.Decrypt(cipher, "0123456789abcdef"));
            Assert.Equal("440101199001011234", AesEncryption.AesDecrypt(AesEncryption.AesEncrypt("440101199001011234", "secret"), "secret"));
        }

        [Fact]
        public void TablePageHoldsOnlyThatPageAndTheWholeCount()
        {
            var dt = new DataTable();
            dt.Columns.Add("ID", typeof(int));
            for (int i = 1; i <= 25; i++) dt.Rows.Add(i);
            // Page 3 at 10 per page over 25 rows holds IDs 21 to 25, while count stays 25. JSON
            // numbers decode as long.
            var page = (Hashtable)APJson.Decode(layui.SetBaseTableListPage(dt, 3, 10));
            Assert.Equal(25L, page["count"]);
            Assert.Equal(new object[] { 21L, 22L, 23L, 24L, 25L }, ((ArrayList)page["data"]).Cast<Hashtable>().Select(r => r["ID"]).ToArray());
            // Page 0 is treated like page 1 and starts at the first row.
            var first = (Hashtable)APJson.Decode(layui.SetBaseTableListPage(dt, 0, 10));
            Assert.Equal(1L, ((Hashtable)((ArrayList)first["data"])[0])["ID"]);
        }
    }
}
