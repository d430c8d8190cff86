// Shows the RalnonoDog library: a registration code, AES round trip, a dongle page mapped onto
// RDogData, this machine's CPU id, and both dongle checks refusing when no key is attached.
using System;
using System.Text;
using RalnonoDog;

class Program
{
    static void Main()
    {
        Console.WriteLine("Registration code: " + new Algorithm().Encrypt("127.0.0.10", "127.0.0.11", "Demo Project", DataEncryption.GetCpuId()));

        const string key = "0123456789abcdef";
        byte[] plain = Encoding.UTF8.GetBytes("licence page 1");
        byte[] cipher = DataEncryption.Encrypt(plain, key, plain.Length);
        int len = cipher.Length;
        byte[] back = DataEncryption.Decrypt(cipher, key, ref len);
        Console.WriteLine("AES round trip: " + Encoding.UTF8.GetString(back, 0, len).TrimEnd('\0'));

        byte[] page = new byte[64];
        BitConverter.GetBytes((ushort)16).CopyTo(page, 8);      // FaceDeviceNum
        BitConverter.GetBytes((ushort)2030).CopyTo(page, 12);   // Time_y
        page[14] = 12; page[15] = 31;                            // Time_M, Time_d
        var data = (DataModel.RDogData)DataEncryption.ByteToStruct(page, typeof(DataModel.RDogData));
        Console.WriteLine("Page: {0} devices until {1}-{2}-{3}", data.FaceDeviceNum, data.Time_y, data.Time_M, data.Time_d);

        Console.WriteLine("CPU id: " + DataEncryption.GetCpuId());
        Console.WriteLine("System disk serial: " + FingerPrint.GetSystemDiskNo());

        int devices = 0;
        string typeCode = "";
        Console.WriteLine("Dog.Verification: " + Dog.Verification(ref devices));
        Dog2.mes = text => Console.WriteLine("Dog2 says: " + text);
        Console.WriteLine("Dog2.Verification: " + Dog2.Verification(ref devices, ref typeCode));
    }
}
