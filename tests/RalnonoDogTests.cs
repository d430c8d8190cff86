/*
 * Unit tests for the RalnonoDog library. They check that the registration code is a stable
 * function of its four inputs, that block encryption round-trips while keeping zero padding, that
 * a 17-byte page maps onto the RDogData struct, and that both dongle checks fail when no key is
 * present.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RalnonoDog;
using Xunit;

namespace PrisaLio.Tests
{
    public class RalnonoDogTests
    {
        [Fact]
        public void RegistrationCodeDependsOnEveryInputOnly()
        {
            var m = new Algorithm();
            string code = m.Encrypt("127.0.0.1", "127.0.0.2", "Project", "CPU-1234");
            // The code is four groups of four uppercase hex digits. A new instance or a repeated
            // call gives the same code, and changing one character of any input changes it.
            Assert.Matches("^[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}$", code);
            Assert.Equal(code, new Algorithm().Encrypt("127.0.0.1", "127.0.0.2", "Project", "CPU-1234"));
            Assert.Equal(code, m.Encrypt("127.0.0.1", "127.0.0.2", "Project", "CPU-1234"));
            Assert.NotEqual(code, m.Encrypt("127.0.0.9", "127.0.0.2", "Project", "CPU-1234"));
            Assert.NotEqual(code, m.Encrypt("127.0.0.1", "127.0.0.9", "Project", "CPU-1234"));
            Assert.NotEqual(code, m.Encrypt("127.0.0.1", "127.0.0.2", "Projecu", "CPU-1234"));
            Assert.NotEqual(code, m.Encrypt("127.0.0.1", "127.0.0.2", "Project", "CPU-1235"));
        }

        [Fact]
        public void DecryptUndoesEncryptKeepingTheZeroPadding()
        {
            byte[] plain = Encoding.UTF8.GetBytes("page of 20 bytes...!");
            byte[] cipher = DataEncryption.Encrypt(plain, "0123456789abcdef", plain.Length);
            // The 20 plaintext bytes come out as 32, which is two 16-byte blocks.
            Assert.Equal(32, cipher.Length);
            int len = cipher.Length;
            byte[] back = DataEncryption.Decrypt(cipher, "0123456789abcdef", ref len);
            // Decrypt reports all 32 bytes, so the expected result is the plaintext followed by 12
            // zero bytes.
            Assert.Equal(32, len);
            var expected = new byte[32];
            plain.CopyTo(expected, 0);
            Assert.Equal(expected, new ArraySegment<byte>(back, 0, len));
        }

        [Fact]
        public void ByteToStructMapsSeventeenBytesAndRefusesFewer()
        {
            var page = new byte[17];
            // The year is read little-endian from bytes 12 and 13: 0xEE + 0x07 × 256 = 238 + 1792
            // = 2030. Byte 8 is the device count, and bytes 14 to 16 are month, day and code.
            page[8] = 16; page[12] = 0xEE; page[13] = 0x07; page[14] = 12; page[15] = 31; page[16] = 5;
            var data = (DataModel.RDogData)DataEncryption.ByteToStruct(page, typeof(DataModel.RDogData));
            Assert.Equal(16, data.FaceDeviceNum);
            Assert.Equal(2030, data.Time_y);
            Assert.Equal(12, data.Time_M);
            Assert.Equal(31, data.Time_d);
            Assert.Equal(5, data.Code);
            // Sixteen bytes, one short of the struct, give null.
            Assert.Null(DataEncryption.ByteToStruct(new byte[16], typeof(DataModel.RDogData)));
        }

        [Fact]
        public void DonglesRefuseWithoutKeyAndDog2SaysWhichStep()
        {
            var said = new List<string>();
            int devices = 0;
            string type = "";
            // Dog2 reports each step through mes. The finally block resets it so the list is not
            // kept after this test.
            Dog2.mes = said.Add;
            try
            {
                Assert.False(Dog2.Verification(ref devices, ref type));
            }
            finally
            {
                Dog2.mes = null;
            }
            Assert.Equal(new[] { "1-1" }, said);   // step 1 (NoxFind) with the driver's "no key" status
            // Dog fails as well and leaves devices at 0.
            Assert.False(Dog.Verification(ref devices));
            Assert.Equal(0, devices);
        }
    }
}
