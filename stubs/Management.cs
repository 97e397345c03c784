// 替身：System.Management(WMI)中 HardwareInfo 调用的成员。Mono 的 System.Management 每次查询都抛出
// NotImplementedException，这里的机器也没有 WMI。一个 WMI 类的实例来自程序目录下的 wmi/<类名>.xml：
// DataSet XML，一行一个实例，一列一个属性；属性名不区分大小写，缺少的属性读作 null，没有文件则没有实例。
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _strClassName;

        public ManagementObjectSearcher(string queryString)
        {
            _strClassName = Regex.Match(queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        /// <summary>
        /// Returns a plain array built at once from the XML file, where System.Management returns a
        /// ManagementObjectCollection.
        /// </summary>
        public ManagementObject[] Get()
        {
            return new ManagementClass(_strClassName).GetInstances();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementClass
    {
        private readonly string _strClassName;

        public ManagementClass(string path)
        {
            _strClassName = path;
        }

        public ManagementObject[] GetInstances()
        {
            string strFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi", _strClassName + ".xml");
            if (!File.Exists(strFile))
                return new ManagementObject[0];
            DataSet ds = new DataSet();
            ds.ReadXml(strFile);
            if (ds.Tables.Count == 0)
                return new ManagementObject[0];
            DataRowCollection rows = ds.Tables[0].Rows;
            ManagementObject[] instances = new ManagementObject[rows.Count];
            for (int i = 0; i < rows.Count; i++)
                instances[i] = new ManagementObject(rows[i]);
            return instances;
        }
    }

    public class ManagementObject
    {
        private readonly DataRow _dr;

        internal ManagementObject(DataRow dr)
        {
            _dr = dr;
        }

        public object this[string propertyName]
        {
            // A property absent from the row gives null here, whereas System.Management throws a
            // ManagementException for a property the class lacks.
            get { return Properties[propertyName].Value; }
        }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(_dr); }
        }
    }

    public class PropertyDataCollection
    {
        private readonly DataRow _dr;

        internal PropertyDataCollection(DataRow dr)
        {
            _dr = dr;
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                // DataColumnCollection 找列名时不区分大小写，与 WMI 相同
                object value = null;
                if (_dr.Table.Columns.Contains(propertyName) && !_dr.IsNull(propertyName))
                    value = _dr[propertyName];
                return new PropertyData(value);
            }
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
