// Stand-in for UnityObjects (Logo Objects), Logo Tiger's object SDK: only the members that
// CreditCartIntegrationManager calls, under the SDK's names. A data object is a set of named
// fields, some of which hold lines; Post stores the slip in this process and numbers it
// (DataReference), and refuses a slip with a line that names no customer (ARP_CODE).
using System;
using System.Collections.Generic;

namespace UnityObjects
{
    public enum DataObjectType
    {
        doSafeDepositTrans = 29,
        doARAPVoucher = 31
    }

    public class UnityApplication
    {
        private string lastError = "";

        /// <summary>
        /// The real SDK checks the user against the ERP; here any named user of a firm and period logs in.
        /// </summary>
        public bool Login(string userName, string password, int firmNr, int periodNr)
        {
            lastError = string.IsNullOrEmpty(userName) || firmNr <= 0 || periodNr <= 0 ? "Login failed: user, firm and period are required" : "";
            return lastError == "";
        }

        public string GetLastErrorString()
        {
            return lastError;
        }

        public Data NewDataObject(DataObjectType dataType)
        {
            return new Data();
        }

        public bool UserLogout()
        {
            return true;
        }

        public void Disconnect()
        {
        }
    }

    public class Data
    {
        private static readonly List<Data> posted = new List<Data>();

        public Fields DataFields { get; private set; } = new Fields();
        public int DataReference { get; private set; }
        public int ErrorCode { get; private set; }
        public string ErrorDesc { get; private set; } = "";
        public string DBErrorDesc { get; private set; } = "";

        public void New()
        {
            DataFields = new Fields();
            DataReference = 0;
        }

        public bool Post()
        {
            foreach (Field field in DataFields.All)
            {
                for (int i = 0; i < field.Lines.Count; i++)
                {
                    object customer = field.Lines[i].FieldByName("ARP_CODE").Value;
                    if (customer == null || customer.ToString() == "")
                    {
                        ErrorCode = 1;
                        ErrorDesc = "Line " + (i + 1) + " of " + field.Name + ": ARP_CODE (customer code) is empty";
                        return false;
                    }
                }
            }
            lock (posted)
            {
                posted.Add(this);
                DataReference = posted.Count;
            }
            ErrorCode = 0;
            ErrorDesc = "";
            return true;
        }
    }

    public class Fields
    {
        private readonly Dictionary<string, Field> fields = new Dictionary<string, Field>();

        internal IEnumerable<Field> All
        {
            get { return fields.Values; }
        }

        public Field FieldByName(string name)
        {
            Field field;
            if (!fields.TryGetValue(name, out field))
                fields[name] = field = new Field(name);
            return field;
        }
    }

    public class Field
    {
        private Lines lines;

        public Field(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public object Value { get; set; }

        public Lines Lines
        {
            get { return lines ?? (lines = new Lines()); }
        }
    }

    public class Lines
    {
        private readonly List<Fields> lines = new List<Fields>();

        public int Count
        {
            get { return lines.Count; }
        }

        public Fields this[int index]
        {
            get { return lines[index]; }
        }

        public bool AppendLine()
        {
            lines.Add(new Fields());
            return true;
        }
    }
}
