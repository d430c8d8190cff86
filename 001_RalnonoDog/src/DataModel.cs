/*
 * Describes the packed byte layout of one dongle storage page so that DataEncryption.ByteToStruct
 * can map raw page bytes onto fields.
 */
using System;
using System.Runtime.InteropServices;

namespace RalnonoDog
{
    public class DataModel
    {

        /// <summary>
        /// Pack = 1 removes alignment gaps, giving 17 bytes with FaceDeviceNum at offset 8, Time_y
        /// at 12 and Code at 16; multi-byte fields are read in machine byte order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RDogData
        {
            public UInt16 FunctionBit;  //开启功能   2字节
            public UInt32 EmpNum;       // 人员数量    4字节
            public UInt16 ControllerNum;// 控制器数量  2字节
            public UInt16 FaceDeviceNum;// 最大设备数量 2字节
            public Byte Port485;        //485端口    1字节  
            public Byte StyleNum;       //软件类型    1字节
            public UInt16 Time_y;       //年        2字节
            public Byte Time_M;         //月		1字节
            public Byte Time_d;         //日		1字节
            public Byte Code;          //加密后的CPU信息 1字节
        };
    }
}
