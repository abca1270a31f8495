using System.Collections.Generic;
using System.Text;

namespace Zensaro.Data.Calvin
{
    /// <summary>
    /// The headers of a generic ("Calvin") data file, as CEL files carry them.
    /// </summary>
    public class CalvinData
    {
        public GenericDataHeader DataHeader { get; set; }
    }

    public class GenericDataHeader
    {
        private readonly List<Parameter> _parameters = new List<Parameter>();
        private readonly List<GenericDataHeader> _parentDataHeaders = new List<GenericDataHeader>();

        public string FileIdentifier { get; set; }

        public List<Parameter> Parameters
        {
            get { return _parameters; }
        }

        public List<GenericDataHeader> ParentDataHeaders
        {
            get { return _parentDataHeaders; }
        }
    }

    /// <summary>
    /// A named header value with its MIME type.
    /// </summary>
    public class Parameter
    {
        public string Name { get; set; }
        public byte[] Value { get; set; }
        public string MimeType { get; set; }

        /// <summary>
        /// text/plain values are UTF-16BE, text/ascii single bytes; trailing NULs are dropped.
        /// </summary>
        public string ValueString
        {
            get
            {
                Encoding encoding = MimeType == "text/plain" ? Encoding.BigEndianUnicode : Encoding.Latin1;
                return encoding.GetString(Value).TrimEnd('\0');
            }
        }
    }
}
