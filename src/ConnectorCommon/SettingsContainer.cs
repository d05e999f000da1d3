using System;
using System.Collections.Generic;
using System.IO;

namespace Obvivia.ConnectorCommon
{
    /// <summary>
    /// Named string values that round-trip as one Base64 string; a missing name reads as empty.
    /// </summary>
    public class SettingsContainer
    {
        private Dictionary<string, string> lstValues = new Dictionary<string, string>();

        public string this[string Name]
        {
            get
            {
                string sValue;
                return lstValues.TryGetValue(Name, out sValue) ? sValue : string.Empty;
            }
            set { lstValues[Name] = value ?? string.Empty; }
        }

        public string ToBase64()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                w.Write(lstValues.Count);
                foreach (KeyValuePair<string, string> kv in lstValues)
                {
                    w.Write(kv.Key);
                    w.Write(kv.Value);
                }
                w.Flush();
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Replaces every value with those in the string; an empty string gives an empty container.
        /// </summary>
        public void Load(string Base64)
        {
            lstValues.Clear();
            if (string.IsNullOrEmpty(Base64))
            {
                return;
            }
            using (BinaryReader r = new BinaryReader(new MemoryStream(Convert.FromBase64String(Base64))))
            {
                for (int n = r.ReadInt32(); n > 0; --n)
                {
                    string sName = r.ReadString();
                    lstValues[sName] = r.ReadString();
                }
            }
        }
    }
}
