// Stand-in for WMI as .NET's System.Management reaches it, which Mono does not implement. Queries
// of the form "SELECT <properties or *> FROM <class>" are answered from a plain repository file,
// named by the environment variable WMI_REPOSITORY (default: wmi.txt beside the program): a line
// with a class name starts an instance of that class, and the "Property = Value" lines after it
// fill it; one with nothing after "=" is null, as WMI gives a property with no value. A class the
// repository lacks, or a query of another form, raises ManagementException.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; }
    }

    public class WqlObjectQuery : ObjectQuery
    {
        public WqlObjectQuery(string query) : base(query)
        {
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly ObjectQuery Query;

        public ManagementObjectSearcher(ObjectQuery query)
        {
            Query = query;
        }

        /// <summary>The scope (a WMI namespace such as root\CIMV2) is not told apart here.</summary>
        public ManagementObjectSearcher(string scope, string queryString) : this(new ObjectQuery(queryString))
        {
        }

        public ManagementObjectCollection Get()
        {
            Match Parsed = Regex.Match(Query.QueryString, @"^\s*SELECT\s+(.+?)\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!Parsed.Success) throw new ManagementException("Invalid query");
            string[] Selected = Parsed.Groups[1].Value.Split(',').Select(x => x.Trim()).ToArray();

            string Repository = Environment.GetEnvironmentVariable("WMI_REPOSITORY") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi.txt");
            List<ManagementObject> Instances = new List<ManagementObject>();
            bool ClassFound = false, InClass = false;
            foreach (string Line in File.Exists(Repository) ? File.ReadAllLines(Repository) : new string[0])
            {
                if (Line.Trim().Length == 0) continue;
                int Equal = Line.IndexOf('=');
                if (Equal < 0)
                {
                    InClass = Line.Trim().Equals(Parsed.Groups[2].Value, StringComparison.OrdinalIgnoreCase);
                    ClassFound |= InClass;
                    if (InClass) Instances.Add(new ManagementObject());
                }
                else if (InClass)
                {
                    string Name = Line.Substring(0, Equal).Trim();
                    string Value = Line.Substring(Equal + 1).Trim();
                    if (Selected.Contains("*") || Selected.Contains(Name, StringComparer.OrdinalIgnoreCase))
                        Instances.Last().Properties.Values[Name] = Value.Length == 0 ? null : Value;
                }
            }
            if (!ClassFound) throw new ManagementException("Invalid class");
            return new ManagementObjectCollection(Instances);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> Instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            Instances = instances;
        }

        public int Count
        {
            get { return Instances.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return Instances.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }

        /// <summary>A repository of instances holds no methods: every call fails as for an unknown method.</summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            throw new ManagementException("Method not found: " + methodName);
        }
    }

    public class PropertyDataCollection
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public PropertyData this[string propertyName]
        {
            get
            {
                if (!Values.ContainsKey(propertyName)) throw new ManagementException("Not found");
                return new PropertyData { Value = Values[propertyName] };
            }
        }
    }

    public class PropertyData
    {
        public object Value { get; internal set; }
    }
}
