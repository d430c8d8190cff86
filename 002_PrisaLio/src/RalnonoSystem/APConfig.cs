/*
 * Keeps named settings groups in a JSON file, Ap.config, in the application base directory. The
 * constructor loads the whole file into the Rec table once. Reads turn one stored Hashtable back
 * into JSON text, and writes replace one entry in Rec and rewrite the entire file. Read and Write
 * create the file when it is missing, so a first run starts with an empty table.
 */
using PrisaLio;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;

namespace RalnonoSystem
{
    internal class APConfig
    {
        private string FileName;
        public bool isMultiportLogin { get; private set; }
        /// <summary>
        /// Maps top-level keys to Hashtables. It stays null when the file text cannot be decoded;
        /// ReadSetting then returns empty text and AddUpdateAppSettings does nothing.
        /// </summary>
        private Hashtable Rec;
        public static string Read(string path)
        {
            if (!File.Exists(path))
            {
                FileStream f = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                f.Close();
            }
            // Encoding.Default is the system code page; Write uses the same encoding, so the text
            // reads back as it was written.
            StreamReader sr = new StreamReader(path, Encoding.Default);
            string text = sr.ReadToEnd();
            sr.Close();
            return text;
        }

        public static void Write(string path, string text)
        {
            if (!File.Exists(path))
            {
                FileStream f = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                f.Close();
            }
            StreamWriter sw = new StreamWriter(path, false, Encoding.Default);
            sw.Write(text);
            sw.Close();
        }
        /// <summary>
        /// Field initializers run before the constructor body, so path and filename are already set
        /// when FileName is built.
        /// </summary>
        string path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        string filename = "Ap.config";
        public APConfig()
        {
            FileName = path + filename;
            string v = Read(FileName);
            if (v == "")
            {
                 Rec = new Hashtable();
            }
            else
            {
                try
                {
                    Rec = (Hashtable)APJson.Decode(v);
                }
                catch (Exception)
                {

                }
            }


        }
        public string GetField(string field)
        {
            return ReadSetting(field);
        }
        public void SetField(string field, Hashtable value)
        {
            AddUpdateAppSettings(field, value);
        }

        public string GetCardNoFormat()
        {
            // GetField returns the stored Hashtable as JSON text, not a bare value. An absent or
            // unreadable entry gives empty text, which falls back to "0".
            string cardNoFormat = GetField("CardNoFormat");
            if (string.IsNullOrEmpty(cardNoFormat)) return "0";
            else return cardNoFormat;
        }
        public void SetUpdateCountLabelTime()
        {
            Hashtable ht = new Hashtable();
            ht["time"] = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            SetField("UpdateCountLabel", ht);
        }
        public string ReadSetting(string key)
        {
            try
            {
                if (Rec == null) return "";
                // A stored value that is not a Hashtable fails this cast; the exception is caught
                // and empty text is returned.
                Hashtable s = (Hashtable)Rec[key];
                if (s == null) return "";
                return APJson.Encode(s);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Error writing app settings" + e.Message);
                return "";
            }
        }
        public static Hashtable ToHashtable(Object o)
        {
            string str = GetStringValue(o, "");
            // A Hashtable's ToString is its type name, so this test passes Hashtables through as
            // they are; any other non-empty text is decoded as JSON.
            if (str.Contains("Hashtable")) return (Hashtable)o;
            else if (str == "") return new Hashtable();
            else return (Hashtable)APJson.Decode(str);

        }
        public static string GetStringValue(object value, string defstr)
        {
            try
            {
                if (value == null || value.ToString() == "") return defstr;
                return value.ToString();
            }
            catch
            {
                return defstr;
            }
        }
        public void AddUpdateAppSettings(string key, Hashtable value)
        {
            try
            {
                if (Rec == null) return;
                Rec[key] = value;
                string newValue = APJson.Encode(Rec);
                // The whole table is encoded again and written out, which replaces everything the
                // file held before.
                Write(FileName, APJson.ConvertJsonString(newValue));
            }
            catch (Exception e)
            {
                Console.WriteLine("Error writing app settings" + e.Message);
            }
        }



    }


}
