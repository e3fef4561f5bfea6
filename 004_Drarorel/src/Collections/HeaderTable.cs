namespace Drarorel.Collections
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Net;
    using Drarorel;
    using Drarorel.Runtime;
    using Drarorel.Utilities;
    /// <summary>The supplemental message fields passing over the http exchange.</summary>
    [Serializable]
    public sealed class HeaderTable : Dictionary<string, string>
    {
        #region Field
        /// <summary>Request identifier for pairing request with a response.</summary>
        /// <remarks>[Int64, <REQUEST, RESPONSE>]</remarks>
        [Description("Request identifier for pairing request with a response.", "[Int64, <REQUEST, RESPONSE>]")]
        public const string REQUEST_ID = "RQ";
        /// <summary>Content encoding format.</summary>
        /// <remarks>[Enum^ContentFormat, <REQUEST, RESPONSE>]</remarks>
        [Description("Content encoding format.", "[Enum^ContentFormat, <REQUEST, RESPONSE>]")]
        public const string CONTENT_ENCODING = "CE";
        /// <summary>Protocol version with background.</summary>
        /// <remarks>[Int32, <REQUEST>]</remarks>
        /// <remarks>[Int32, <RESPONSE>, Only handler is not pertinent version]</remarks>
        public const string PROTOCOL_VERSION = "PV";
        /// <summary>Decryption key.</summary>
        /// <remarks>[BASE64, <REQUEST>]</remarks>
        public const string CRYPTO_KEY = "CK";
        /// <summary>It is sending the request sender zips content.</summary>
        /// <remarks>[Int32, <REQUEST, GZip if method exists else No>]</remarks>
        public const string GZIP_SEND = "GS";
        /// <summary>Method used.</summary>
        /// <remarks>[STRING, <REQUEST>]</remarks>
        public const string SERVICE_METHOD = "MN";
        /// <summary>Instance identifier of the MessageRoom.</summary>
        /// <remarks>[Identifier, <REQUEST, RESPONSE>]</remarks>
        public const string ROOM_ID = "RI";
        /// <summary>Coordinated Universal Time.</summary>
        /// <remarks>[Int64, <RESPONSE>]</remarks>
        public const string TIME = "TI";
        /// <summary>Response scan time variation.</summary>
        /// <remarks>[Int32, <RESPONSE>]</remarks>
        public const string DURATION = "DU";
        /// <summary>The call name of the route handler.</summary>
        /// <remarks>[STRING, <REQUEST>]</remarks>
        public const string HANDLER_NAME = "HN";
        /// <summary>Status code of the response.</summary>
        /// <remarks>[Int32, <RESPONSE, If does not exist, is informed in the following status>]</remarks>
        public const string STATUS_CODE = "SC";
        /// <summary>Session Identifier.</summary>
        /// <remarks>[STRING^Base62, <REQUEST, RESPONSE>]</remarks>
        public const string SESSION_ID = "SI";
        /// <summary>Session timeout.</summary>
        /// <remarks>[Int32, <RESPONSE>]</remarks>
        public const string SESSION_TIMEOUT = "SO";
        /// <summary>Last event identifier in the comet channel.</summary>
        /// <remarks>[Int32, <REQUEST>]</remarks>
        public const string LAST_EVENT_ID = "LE";
        /// <summary>Room identifier of the comet channel.</summary>
        /// <remarks>[Identifier, <REQUEST, RESPONSE>]</remarks>
        public const string COMET_ID = "CI";
        /// <summary>Comet channel mode flag.</summary>
        /// <remarks>[REQUEST CometRegister==1, NONE CometRegister==null]</remarks>
        /// <remarks>[RESPONSE CometRegister==null]</remarks>
        public const string COMET_REGISTER = "CR";
        /// <summary>Comet channel timeout.</summary>
        /// <remarks>[Int32, <RESPONSE>]</remarks>
        public const string COMET_TIMEOUT = "CT";
        /// <summary>Null value instance.</summary>
        public static readonly HeaderTable Empty = new HeaderTable();
        private Boolean gzipEnabled;
        private Boolean repeatIfFails;
        private Int32 timeoutMillis;
        private Boolean allowAutoRedirect;
        private Boolean versionIntegrityRequired;
        #endregion
        #region Constructor
        /// <summary>HeaderTable instance.</summary>
        public HeaderTable() : base(10, StringComparer.OrdinalIgnoreCase)
        {
            this.Setter();
        }
        /// <summary>HeaderTable's instance.</summary>
        /// <param name="header">Table to be copied.</param>
        public HeaderTable(HeaderTable header, Boolean removeNonAsciiChars = false, Boolean decode = false) : base(header.Count + 2, StringComparer.OrdinalIgnoreCase)
        {
            this.gzipEnabled = header.gzipEnabled;
            this.repeatIfFails = header.repeatIfFails;
            this.timeoutMillis = header.timeoutMillis;
            this.allowAutoRedirect = header.allowAutoRedirect;
            this.versionIntegrityRequired = header.versionIntegrityRequired;
            this.InsertRange(header, removeNonAsciiChars, decode);
        }
        /// <summary>HeaderTable instance.</summary>
        /// <param name="c">Contains the values to be made available.</param>
        public HeaderTable(NameValueCollection c, Boolean removeNonAsciiChars, Boolean decode) : base(c.Count + 2, StringComparer.OrdinalIgnoreCase)
        {
            this.Setter();
            this.InsertRange(c, removeNonAsciiChars, decode);
        }
        /// <summary>HeaderTable's instance.</summary>
        /// <param name="contentType">Content type.</param>
        /// <param name="timeoutMillis">Request timeout to be used for the Http request.</param>
        /// <param name="repeatIfFails">It is a flag that shows whether the request to be repeated should fail of the request.</param>
        public HeaderTable(String contentType, Int32 timeoutMillis = 20000, Boolean repeatIfFails = true) : this(ContentFormat.Binary, timeoutMillis, repeatIfFails)
        {
            // The Binary chain has already set application/octet-stream. A null or empty
            // contentType keeps that default.
            if (contentType.IsNotNullOrEmpty())
            {
                this.ContentType = contentType;
            }
        }
        /// <summary>HeaderTable's instance.</summary>
        /// <param name="format">Content type.</param>
        /// <param name="timeoutMillis">Request timeout to be used for the Http request.</param>
        /// <param name="repeatIfFails">It is a flag that shows whether the request to be repeated should fail of the request.</param>
        public HeaderTable(ContentFormat format, Int32 timeoutMillis = 20000, Boolean repeatIfFails = true) : this()
        {
            // The format entry is written first because the switch below reads it back through the
            // property.
            this.ContentFormat = format;
            this.timeoutMillis = timeoutMillis;
            this.repeatIfFails = repeatIfFails;
            switch (this.ContentFormat)
            {
                case ContentFormat.Binary:
                case ContentFormat.UnsafeBinary:
                    this.ContentType = "application/octet-stream";
                    break;
                case ContentFormat.Json:
                case ContentFormat.Javascript:
                    this.ContentType = "application/x-json";
                    break;
                // Every format other than the Json and Javascript cases falls back to
                // application/octet-stream.
                default:
                    this.ContentType = "application/octet-stream";
                    break;
            }
        }
        #endregion
        #region Method
        /// <summary>Non-ASCII characters are converted to "X" characters.</summary>
        private static String RemoveNonAsciiChars(String value)
        {
            if (value.IsNullOrEmpty())
            {
                return value;
            }
            // The first pass only looks for a character outside the range, so a string that is
            // already printable ASCII is returned as the same instance and no builder is taken.
            Boolean invalid = false;
            Char c;
            for (Int32 i = 0; i < value.Length; ++i)
            {
                c = value[i];
                if (c >= 0x20 && c <= 0x7E)
                {
                    continue;
                }
                invalid = true;
                break;
            }
            // [0x20..0x7E] it is a valid character.
            if (invalid)
            {
                // The second pass rebuilds the whole string, since the first pass only found that
                // at least one character needs replacing.
                using (TextBuilder builder = InstanceProvider.Get<TextBuilder>())
                {
                    for (Int32 i = 0; i < value.Length; ++i)
                    {
                        c = value[i];
                        builder.Append(c < 0x20 || c > 0x7E ? 'X' : c);
                    }
                    value = builder.ToString();
                }
            }
            return value;
        }
        #endregion
        #region Property
        #region Instance
        /// <summary>Request identifier for pairing request with a response.</summary>
        /// <remarks>[<REQUEST, RESPONSE>]</remarks>
        public Int64 RequestID
        {
            get { return this.GetInt64(REQUEST_ID); }
            set { base[REQUEST_ID] = value.ToString(); }
        }
        /// <summary>Content encoding format.</summary>
        /// <remarks>[<REQUEST, RESPONSE>]</remarks>
        public ContentFormat ContentFormat
        {
            // The format is stored as its byte value in invariant digits. A missing or unparsable
            // entry reads as 0.
            get { return (ContentFormat)(Byte)this.GetInt32(CONTENT_ENCODING); }
            set { base[CONTENT_ENCODING] = ((Byte)value).ToString(NumberFormatInfo.InvariantInfo); }
        }
        /// <summary>Protocol version of the HTTP message.</summary>
        /// <remarks>[<REQUEST>]</remarks>
        /// <remarks>[<RESPONSE, 0^Used when no version is specified, -1^Only handler is not pertinent version]</remarks>
        public Int32 Version
        {
            get { return this.GetInt32(PROTOCOL_VERSION); }
            set { base[PROTOCOL_VERSION] = value.ToString(NumberFormatInfo.InvariantInfo); }
        }
        /// <summary>Decryption key.</summary>
        /// <remarks>[<REQUEST>]</remarks>
        public String CryptoKey
        {
            get { return this[CRYPTO_KEY]; }
            set { base[CRYPTO_KEY] = value; }
        }
        /// <summary>It is sending the request sender zips content.</summary>
        /// <remarks>[<REQUEST, GZip if method exists else No>]</remarks>
        public Boolean GZip
        {
            // Only a value of "1" counts as on. Turning it off removes the entry, so a GS key
            // never holds "0".
            get { return StringUtil.IsEquals(this[GZIP_SEND], "1", true); }
            set
            {
                if (value)
                {
                    base[GZIP_SEND] = "1";
                }
                else
                {
                    this.Remove(GZIP_SEND);
                }
            }
        }
        /// <summary>GZip is an instance property that becomes effective.(http://gzip.org/)</summary>
        public Boolean GZipEnabled
        {
            get { return this.gzipEnabled; }
            set { this.gzipEnabled = value; }
        }
        /// <summary>Method used.</summary>
        /// <remarks>[<REQUEST>]</remarks>
        public String ServiceMethod
        {
            get { return this[SERVICE_METHOD]; }
            set { base[SERVICE_METHOD] = value; }
        }
        /// <summary>Session identifier.</summary>
        /// <remarks>[<REQUEST, RESPONSE>]</remarks>
        public String SessionID
        {
            get { return this[SESSION_ID]; }
            set { base[SESSION_ID] = value; }
        }
        /// <summary>Sesion timeout.Second unit.</summary>
        /// <remarks>[<RESPONSE>]</remarks>
        public Int32 SessionTimeout
        {
            get { return this.GetInt32(SESSION_TIMEOUT); }
            set { base[SESSION_TIMEOUT] = value.ToString(NumberFormatInfo.InvariantInfo); }
        }
        /// <summary>Room identifier of the comet channel.</summary>
        /// <remarks>[<REQUEST, RESPONSE>]</remarks>
        public String CometID
        {
            get { return this[COMET_ID]; }
            set { base[COMET_ID] = value; }
        }
        /// <summary>Comet channel mode flag.</summary>
        /// <remarks>[<REQUEST, CometRegister==null^Receipt mode, else Send mode>]</remarks>
        /// <remarks>[<RESPONSE, CometRegister==null^Registered, else Disconnected>]</remarks>
        public Boolean CometRegister
        {
            // The getter returns true both when CR holds "1" and when CR is absent. It returns
            // false only when CR holds some other value.
            get
            {
                String register = this[COMET_REGISTER];
                return register == null || StringUtil.IsEquals(this[COMET_REGISTER], "1", true);
            }
            set
            {
                // Setting false leaves any existing CR entry in place; only true writes "1".
                if (value)
                {
                    base[COMET_REGISTER] = "1";
                }
            }
        }
        /// <summary>Comet channel timeout.Second unit.</summary>
        /// <remarks>[<RESPONSE>]</remarks>
        public Int32 CometTimeout
        {
            get { return this.GetInt32(COMET_TIMEOUT); }
            set { base[COMET_TIMEOUT] = value.ToString(NumberFormatInfo.InvariantInfo); }
        }
        /// <summary>Last event identifier in the comet channel.</summary>
        /// <remarks>[<REQUEST>]</remarks>
        public Int32 LastReadEventID
        {
            get { return this.GetInt32(LAST_EVENT_ID); }
            set { base[LAST_EVENT_ID] = value.ToString(NumberFormatInfo.InvariantInfo); }
        }
        /// <summary>Instance identifier of the MessageRoom.</summary>
        /// <remarks>[<REQUEST, RESPONSE>]</remarks>
        public Identifier RoomID
        {
            get { return Identifier.Parse(this[ROOM_ID], false); }
            // A null identifier is stored as a null value under RI. The key is set, not removed.
            set { base[ROOM_ID] = value.IsNull ? null : value.ToString(); }
        }
        /// <summary>Coordinated Universal Time.</summary>
        /// <remarks>[<RESPONSE>]</remarks>
        public DateTime Time
        {
            // TI holds a count converted through DateTimeUtil.MainTime helpers rather than a
            // calendar string, so the getter and setter must stay paired.
            get { return DateTimeUtil.FromMain(this.GetInt64(TIME)); }
            set { base[TIME] = DateTimeUtil.SubtractMainMilliseconds(value).ToString(NumberFormatInfo.InvariantInfo); }
        }
        /// <summary>Response scan time variation.</summary>
        /// <remarks>[<RESPONSE>]</remarks>
        public TimeSpan Duration
        {
            get { return TimeSpan.FromMilliseconds(this.GetInt32(DURATION)); }
            set { base[DURATION] = ((Int32)value.TotalMilliseconds).ToString(NumberFormatInfo.InvariantInfo); }
        }
        /// <summary>Call name of the route handler.</summary>
        /// <remarks>[<REQUEST>]</remarks>
        public String HandlerName
        {
            // The handler name is URL-encoded on the way in and decoded on the way out, so the
            // stored HN value is always in encoded form.
            get { return NetUtil.UrlDecode(this[HANDLER_NAME]); }
            set { base[HANDLER_NAME] = NetUtil.UrlEncode(value); }
        }
        /// <summary>Status code of the response.</summary>
        /// <remarks>[<RESPONSE, If does not exist, is informed in the following status>]</remarks>
        public HttpStatusCode StatusCode
        {
            // When there is no SC entry the status is reported as 200. An SC value that does not
            // parse reads as 0.
            get { return (HttpStatusCode)(this.ContainsKey(STATUS_CODE) ? this.GetInt32(STATUS_CODE) : 200); }
            // Stores the numeric value of the enum, for example 404 for NotFound, and replaces any
            // earlier status.
            set { this.Add(STATUS_CODE, Convert.ToInt32(value)); }
        }
        /// <overloads>[String]</overloads>
        /// <summary>Returns the value bound to the name.</summary>
        /// <remarks>name value is not Null.</remarks>
        /// <param name="name">The name of values to retrieve.</param>
        /// <returns>Returns the value bound to the name. If there is no specified value, Null is returned.</returns>
        public String this[String name]
        {
            get
            {
                String value; this.TryGetValue(name, out value); return value;
            }
        }
        #endregion
        #region Http
        /// <summary>Get or set flags for redo the request.</summary>
        public Boolean RepeatIfFails
        {
            get { return this.repeatIfFails; }
            set { this.repeatIfFails = value; }
        }
        /// <summary>Get or set request timeout to be used for the Http request.msec unit.</summary>
        public Int32 TimeoutMillis
        {
            get { return this.timeoutMillis; }
            // Zero or a negative value falls back to the 20000 ms default.
            set { this.timeoutMillis = value <= 0 ? 20000 : value; }
        }
        /// <summary>Get or set the length in bytes of the request stream.</summary>
        public Int32 ContentLength
        {
            get { return this.GetInt32("Content-Length"); }
            set { this.Add("Content-Length", value); }
        }
        /// <inheritdoc cref="HttpWebRequest.ContentType"/>
        public String ContentType
        {
            get { return this["Content-Type"]; }
            set { this.Add("Content-Type", value); }
        }
        /// <summary>Gets or sets the value of the Content-encoding HTTP header.</summary>
        public String ContentEncoding
        {
            get { return this["Content-Encoding"]; }
            set { this.Add("Content-Encoding", value); }
        }
        /// <summary>Gets or sets the value of the Accept-Encoding HTTP header.</summary>
        public String AcceptEncoding
        {
            get { return this["Accept-Encoding"]; }
            set
            {
                if (value == null)
                {
                    this.Remove("Accept-Encoding");
                }
                else
                {
                    base["Accept-Encoding"] = value;
                }
            }
        }
        /// <summary>Gets or sets the value of the Cache-Control HTTP header.</summary>
        public String CacheControl
        {
            get { return this["Cache-Control"]; }
            set { base["Cache-Control"] = value; }
        }
        /// <summary>Gets or sets a Boolean value that controls whether the Keep-Alive HTTP header is sent.</summary>
        public Boolean KeepAlive
        {
            get { return this.GetBoolean("Keep-Alive"); }
            set { this.Add("Keep-Alive", value); }
        }
        /// <summary>Gets or sets the value of the ConnectionLeaseTimeout property.msec unit</summary>
        public Int32 ConnectionLeaseTimeout
        {
            // A missing or unparsable entry reads as -1 rather than 0.
            get { return this.GetInt32("ConnectionLeaseTimeout", -1); }
            set { this.Add("ConnectionLeaseTimeout", value); }
        }
        /// <summary>Gets or sets the value of the User-agent HTTP header.</summary>
        public String UserAgent
        {
            get { return this["User-Agent"]; }
            // User-Agent is forced into printable ASCII before storing, because the other header
            // values are stored without this step.
            set { this.Add("User-Agent", RemoveNonAsciiChars(value)); }
        }
        /// <summary>Reference User-Agent.Control information to be associated with the client.</summary>
        public String RefererUserAgent
        {
            get { return this["UA"]; }
            set { this.Add("UA", value); }
        }
        /// <summary>IpAddress.Control information to be associated with the client.</summary>
        public String IpAddress
        {
            get { return this["IP"]; }
            set { this.Add("IP", value); }
        }
        /// <summary>Gets or sets a Boolean value that indicates whether the request should follow redirection responses.</summary>
        public Boolean AllowAutoRedirect
        {
            get { return this.allowAutoRedirect; }
            set { this.allowAutoRedirect = value; }
        }
        /// <summary>Setter.</summary>
        private void Setter()
        {
            this.gzipEnabled = true;
            this.repeatIfFails = true;
            this.allowAutoRedirect = true;
            this.timeoutMillis = 20000;
            this.versionIntegrityRequired = true;    // 버전 일관성이 필요합니다.
        }
        #endregion
        #endregion
        #region Indexer
        #region Override
        #region Dictionary
        /// <remarks>Clear and Setter.</remarks>
        public new void Clear()
        {
            base.Clear(); this.Setter();
        }
        #endregion
        #endregion
        #region Extention
        /// <summary>Copies all the elements of the current element.</summary>
        /// <param name="headers">Table to be copied.</param>
        /// <exception cref="ArgumentNullException">dictionary is Null.</exception>
        /// <exception cref="ArgumentException">dictionary contains one or more duplicate keys.</exception>
        /// <param name="removeNonAsciiChars">key and value convert to string by removing a case out of the range of ASCII character.</param>
        /// <param name="decode">key and value convert to string by Url decode.</param>
        public void InsertRange(Dictionary<String, String> headers, Boolean removeNonAsciiChars = false, Boolean decode = false)
        {
            if (headers == null)
            {
                return;
            }
            foreach (KeyValuePair<String, String> item in headers)
            {
                switch (item.Key)
                {
                    case "Content-Length":
                    case "Cache-Control":
                    case "Date":
                    case "Server":
                    case "Access-Control-Allow-Origin":
                        break;
                    default:
                        this.Add(item.Key, item.Value, removeNonAsciiChars, decode);
                        break;
                }
            }
        }
        /// <summary>Copies all the elements of the current event header.</summary>
        /// <exception cref="ArgumentNullException">collection is Null.</exception>
        /// <exception cref="ArgumentException">collection contains one or more duplicate keys.</exception>
        /// <param name="c">Contains the values to be made available.</param>
        /// <param name="removeNonAsciiChars">key and value convert to string by removing a case out of the range of ASCII character.</param>
        /// <param name="decode">key and value convert to string by Url decode.</param>
        public void InsertRange(NameValueCollection c, Boolean removeNonAsciiChars = false, Boolean decode = false)
        {
            if (c == null)
            {
                return;
            }
            for (Int32 i = 0; i < c.Count; ++i)
            {
                this.Add(c.GetKey(i), c.Get(i), removeNonAsciiChars, decode);
            }
        }
        /// <summary>Copies all the elements of the current HttpHeaders.</summary>
        /// <exception cref="ArgumentException">header contains one or more duplicate keys.</exception>
        public void InsertRange(String headers)
        {
            if (headers.IsNullOrEmpty())
            {
                return;
            }
            Int32 end = 0;
            Int32 begin = 0;
            String key;
            while (end < headers.Length)
            {
                // When no further '|' exists, the last segment runs to the end of the string.
                if ((end = headers.IndexOf('|', begin)) == -1)
                {
                    end = headers.Length;
                }
                // The key is always the first two characters of the segment, whatever they are. It
                // is interned so that repeated header names share one string instance.
                key = String.Intern(headers.Substring(begin, 2));
                begin += 2;
                // Writing through the base indexer replaces an earlier value with the same key
                // instead of throwing.
                base[key] = headers.Substring(begin, end - begin);
                // Skips past the '|' so that the next segment starts at its key.
                begin = end + 1;
            }
        }
        /// <summary>Copies all the elements of the current event header.</summary>
        /// <exception cref="ArgumentNullException"><paramref name="query"/> is Null.</exception>
        /// <exception cref="ArgumentException"><paramref name="query"/> contains one or more duplicate keys.</exception>
        /// <param name="query">Contains the values to be made available.</param>
        public void InsertUriQuery(String query)
        {
            if (query.IsNullOrEmpty())
            {
                return;
            }
            Int32 startIndex = 1;
            Int32 separatorIndex = 1;
            Int32 terminatorIndex;
            while (separatorIndex < query.Length)
            {
                if ((terminatorIndex = query.IndexOf('=', separatorIndex)) == -1)
                {
                    // A pair without '=' ends parsing, so anything after the last '=' that has no
                    // '=' of its own is dropped.
                    break;
                }
                // A valueless name before this pair is skipped, so the name starts after its '&'.
                Int32 ampersandIndex = query.LastIndexOf('&', terminatorIndex - 1, terminatorIndex - startIndex);
                if (ampersandIndex != -1)
                {
                    startIndex = ampersandIndex + 1;
                }
                if ((separatorIndex = query.IndexOf('&', terminatorIndex + 1)) == -1)
                {
                    separatorIndex = query.Length;
                }
                this.Add(query.Substring(startIndex, terminatorIndex - startIndex),
                         query.Substring(terminatorIndex + 1, separatorIndex - (terminatorIndex + 1)),
                         false, true);
                // The next name starts just after the '&'.
                startIndex = separatorIndex = separatorIndex + 1;
            }
            // An anonymous name is a value only exist.
            if (startIndex == 1)
            {
                this.Add(String.Empty, query.Substring(1), false, true);
            }
        }
        /// <summary>Copies all the elements of the current event header.</summary>
        public void WriteTo(BinaryStream s, Byte[] closer)
        {
            using (TextBuilder builder = InstanceProvider.Get<TextBuilder>())
            {
                foreach (KeyValuePair<String, String> item in this)
                {
                    if (item.Key.Length != 2)
                    {
                        continue;
                    }
                    // Pairs are joined with '|'. A value that contains '|' would split into an
                    // extra segment when read back.
                    builder.Append(item.Key).Append(item.Value).Append('|');    // UTF-8
                }
                if (builder.Length > 0)
                {
                    // Drops the trailing '|' after the last pair. An empty table writes an empty
                    // string.
                    builder.Length--;
                }
                s.WriteString(builder.ToString(), closer);
            }
        }
        /// <summary>Add a element.</summary>
        /// <overloads>String, Object</overloads>
        /// <exception cref="ArgumentException">header contains one or more duplicate keys.</exception>
        /// <param name="name">The name of values.</param>
        /// <param name="value">The value of values.</param>
        /// <param name="removeNonAsciiChars">key and value convert to string by removing a case out of the range of ASCII character.</param>
        /// <param name="decode">key and value convert to string by Url decode.</param>
        public void Add(String name, Object value, Boolean removeNonAsciiChars, Boolean decode)
        {
            if (name == null || value == null)
            {
                return;
            }
            String valueString = decode ? NetUtil.UrlDecode(value.ToString()) : value.ToString();
            // The key is interned so that names coming from parsed input share one instance with
            // the constant names.
            base[String.Intern(name)] = removeNonAsciiChars ? RemoveNonAsciiChars(valueString) : valueString;
        }
        /// <overloads>Object</overloads>
        /// <summary>Add a element.</summary>
        /// <remarks>key and value convert to string by removing a case out of the range of ASCII character.</remarks>
        /// <exception cref="ArgumentException">header contains one or more duplicate keys.</exception>
        /// <param name="name">The name of values.</param>
        /// <param name="value">The value of values.</param>
        public void Add(String name, Object value)
        {
            this.Add(name, value, false, false);
        }
        /// <overloads>String</overloads>
        /// <summary>Add a element.</summary>
        /// <exception cref="ArgumentException">header contains one or more duplicate keys.</exception>
        /// <param name="name">The name of values.</param>
        /// <param name="value">The value of values.</param>
        public void Add(String name, String value)
        {
            this.Add(name, value, false, false);
        }
        /// <overloads.>Returns the element was specified [String].</overloads>
        /// <summary>Returns the value bound to the name.</summary>
        /// <param name="name">The name of values to retrieve.</param>
        /// <param name="decode">key and value convert to string by Url decode.</param>
        /// <returns>Returns the value bound to the name. If there is no specified value, Null is returned.</returns>
        public String GetString(String name, Boolean decode = false)
        {
            return decode ? NetUtil.UrlDecode(this[name]) : this[name];
        }
        /// <overloads.>Returns the element was specified [Int64].</overloads>
        /// <summary>Returns the value bound to the name.</summary>
        /// <param name="name">The name of values to retrieve.</param>
        /// <param name="defaultValue">The value returned when conversion fails or there are no specified values(default = 0).</param>
        /// <returns>Returns the value bound to the name. If there is no specified value, the defaultValue is returned.</returns>
        public Int64 GetInt64(String name, Int64 defaultValue = 0)
        {
            Int64 value; return Int64.TryParse(this[name], out value) ? value : defaultValue;
        }
        /// <overloads.>Returns the element was specified [Int32].</overloads>
        /// <summary>Returns the value bound to the name.</summary>
        /// <param name="name">The name of values to retrieve.</param>
        /// <param name="defaultValue">The value returned when conversion fails or there are no specified values(default = 0).</param>
        /// <returns>Returns the value bound to the name. If there is no specified value, the defaultValue is returned.</returns>
        public Int32 GetInt32(String name, Int32 defaultValue = 0)
        {
            Int32 value; return Int32.TryParse(this[name], out value) ? value : defaultValue;
        }
        /// <overloads.>Returns the element was specified [Int16].</overloads>
        /// <summary>Returns the value bound to the name.</summary>
        /// <param name="name">The name of values to retrieve.</param>
        /// <param name="defaultValue">The value returned when conversion fails or there are no specified values(default = 0).</param>
        /// <returns>Returns the value bound to the name. If there is no specified value, the defaultValue is returned.</returns>
        public Int16 GetInt16(String name, Int16 defaultValue = 0)
        {
            Int16 value; return Int16.TryParse(this[name], out value) ? value : defaultValue;
        }
        /// <overloads.>Returns the element was specified [Boolean].</overloads>
        /// <summary>Returns the value bound to the name.</summary>
        /// <param name="name">The name of values to retrieve.</param>
        /// <param name="defaultValue">The value returned when conversion fails or there are no specified values(default = 0).</param>
        /// <returns>Returns the value bound to the name. If there is no specified value, the defaultValue is returned.</returns>
        public Boolean GetBoolean(String name, Boolean defaultValue = false)
        {
            String value = this[name]; if (value == null) return defaultValue;
            return StringUtil.IsEquals(value, "true", true) || StringUtil.IsEquals(value, "1", true);
        }
        /// <overloads.>Returns the element was specified [DateTime].</overloads>
        /// <summary>Returns the value bound to the name.</summary>
        /// <param name="name">The name of values to retrieve.</param>
        /// <param name="defaultValue">The value returned when conversion fails or there are no specified values(default = 0).</param>
        /// <param name="decode">key and value convert to string by Url decode.</param>
        /// <returns>Returns the value bound to the name. If there is no specified value, the defaultValue is returned.</returns>
        public DateTime GetDateTime(String name, DateTime defaultValue, Boolean decode = false)
        {
            // An integer value is read as milliseconds added to DateTimeUtil.MainTime. For example
            // "1000" gives MainTime plus one second. Any other text is parsed as a date with
            // invariant formatting. A value that is neither returns defaultValue.
            if (this.ContainsKey(name))
            {
                String value = this.GetString(name, decode);
                Int64 longValue;
                DateTime dateTimeValue;
                if (Int64.TryParse(value, out longValue))
                {
                    return DateTimeUtil.MainTime.AddMilliseconds(longValue);
                }
                else if (DateTime.TryParse(value, NumberFormatInfo.InvariantInfo, DateTimeStyles.None, out dateTimeValue))
                {
                    return dateTimeValue;
                }
            }
            return defaultValue;
        }
        #endregion
        #region Format
        /// <summary>
        /// Generate a string "name1=value1&a[]=value2[&an=ValueN]" expression string.
        /// </summary>
        /// <remarks>url encoding off.</remarks>
        public String ToQueryString(Char separator = '&')
        {
            using (TextBuilder builder = InstanceProvider.Get<TextBuilder>())
            {
                foreach (KeyValuePair<String, String> item in this)
                {
                    builder.Append(item.Key).Append('=').Append(item.Value).Append(separator);
                }
                if (builder.Length > 0)
                {
                    builder.Length--;
                }
                return builder.ToString();
            }
        }
        /// <summary>
        /// Generate a string "name1value1|aValue2[|anValueN]" expression string.
        /// </summary>
        /// <remarks>url encoding off.</remarks>
        public String ToHeaderString()
        {
            using (TextBuilder builder = InstanceProvider.Get<TextBuilder>())
            {
                foreach (KeyValuePair<String, String> item in this)
                {
                    if (item.Key.Length != 2)
                    {
                        continue;
                    }
                    builder.Append(item.Key).Append(item.Value).Append('|');    // UTF-8
                }
                if (builder.Length > 0)
                {
                    builder.Length--;
                }
                return builder.ToString();
            }
        }
        #endregion
        #endregion
    }
}
