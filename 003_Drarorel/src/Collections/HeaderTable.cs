/*
 * Stores protocol and HTTP-style headers in a case-insensitive string dictionary. Two-letter keys
 * carry protocol fields and full names carry HTTP headers. Typed properties parse values on read
 * and write strings on set. Tables are filled from name=value text, URL queries, form bodies, the
 * pipe-separated header line or other collections, and most of those paths end in the overwriting
 * Add(name, value, removeNonAsciiChars, decode), which interns keys and can URL-decode and mask
 * values. Output is a query string or the pipe-separated header line, which keeps only
 * two-character keys. Four fields hold gzip, retry, timeout and redirect settings; WriteTo,
 * ToHeaderString and ToQueryString never write them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;

using Drarorel.Utilities;
using Drarorel.Runtime;

namespace Drarorel.Collections
{
	/// <summary>プロトコル用のヘッダーテーブルを定義します。</summary>
	[System.Serializable]
	public sealed class HeaderTable : Dictionary<string, string>
	{
		/// <summary>
		///   <para>サーバ間のみで利用されるトークンを取得します。</para>
		/// </summary>
		/// <value>[Int64, &lt;REQUEST, RESPONSE&gt;]</value>
		[Description("Token used only between servers.", "[Int64, <REQUEST, RESPONSE>]")]
		public const string REQUEST_TOKEN = "RT";

		/// <summary>PPPゲームで利用されるユーザIDです。</summary>
		public const string USER_ID = "UI";
		/// <summary>PPPゲームで利用されるユーザIPアドレスです。</summary>
		public const string USER_IP = "IP";
		/// <summary>PPPゲームで利用されるゲームIDです。</summary>
		public const string GAME_ID = "GI";
		/// <summary>PPPゲームで利用されるサーバIDです。</summary>
		public const string SERVER_ID = "SE";

		/// <summary>
		///   <para>要求と応答を対応づける数値です。</para>
		/// </summary>
		/// <value>[Int64, &lt;REQUEST, RESPONSE&gt;]</value>
		[Description("Request identifier for pairing request with a response.", "[Int64, <REQUEST, RESPONSE>]")]
		public const string REQUEST_ID = "RQ";

		/// <summary>
		///   <para>コンテンツのエンコード形式を取得または設定します。</para>
		/// </summary>
		/// <value>[Enum^ContentFormat, &lt;REQUEST, RESPONSE&gt;]</value>
		[Description("Content encoding format.", "[Enum^ContentFormat, <REQUEST, RESPONSE>]")]
		public const string CONTENT_ENCODING = "CE";

		/// <summary>プロトコルのバージョンです。</summary>
		public const string PROTOCOL_VERSION = "PV";

		/// <summary>
		///   <para>AESの暗号キーを取得または設定します。</para>
		/// </summary>
		public const string CRYPTO_KEY = "CK";

		/// <summary>
		///   <para>GZIP圧縮を行います。</para>
		///   <para>応答時にはこの設定は無関係です。</para>
		/// </summary>
		public const string GZIP_SEND = "GS";

		/// <summary>
		///   <para>メソッド名を設定します。</para>
		/// </summary>
		public const string SERVICE_METHOD = "MN";

		/// <summary>
		///   <para>接続先ロビーのルーム番号を取得または設定します。</para>
		/// </summary>
		public const string ROOM_ID = "RI";

		/// <summary>
		///   <para>コンテンツの送受信を行った時間を取得または設定します。</para>
		/// </summary>
		public const string TIME = "TI";

		/// <summary>
		///   <para>コンテンツの送受信に要した時間を取得または設定します。</para>
		/// </summary>
		public const string DURATION = "DU";

		/// <summary>
		///   <para>セッションIDを取得または設定します。</para>
		/// </summary>
		public const string SESSION_ID = "SI";

		/// <summary>
		///   <para>セッションタイムアウトを取得または設定します。</para>
		/// </summary>
		public const string SESSION_TIMEOUT = "SO";

		/// <summary>
		///   <para>受け取った最終イベント番号を取得または設定します。</para>
		///   <para>イベント番号は0から始まります。</para>
		/// </summary>
		public const string LAST_EVENT_ID = "LE";

		/// <summary>
		///   <para>コメットIDを取得または設定します。</para>
		/// </summary>
		public const string COMET_ID = "CI";

		/// <summary>
		///   <para>コメット登録を行うかどうかを取得または設定します。</para>
		/// </summary>
		public const string COMET_REGISTER = "CR";

		/// <summary>
		///   <para>コメットの有効時間を取得または設定します。</para>
		/// </summary>
		public const string COMET_TIMEOUT = "CT";

		/// <summary>
		/// Stream-level gzip switch read through GZipEnabled; it is not an entry, unlike GZip,
		/// which stores the GS key.
		/// </summary>
		private bool gzipEnabled;
		/// <summary>
		/// Retry flag; set by the constructors and RepeatIfFails, and left unchanged by Clear.
		/// </summary>
		private bool repeatIfFails;
		/// <summary>
		/// Timeout in milliseconds, written by both Timeout (which takes seconds) and
		/// TimeoutMillis; each maps zero or a negative value to 20000.
		/// </summary>
		private int timeoutMilliseconds;
		/// <summary>
		/// Left false by the default constructor but set true by Clear, so a cleared table differs
		/// from a new one in this field.
		/// </summary>
		private bool allowAutoRedirect;

		/// <summary>
		///  <para>新しいインスタンスを生成します。</para>
		/// </summary>
		public HeaderTable() : base(10, StringComparer.OrdinalIgnoreCase)
		{
			// These defaults match the NameValueCollection constructor; allowAutoRedirect keeps
			// its false default.
			this.gzipEnabled = true;
			this.repeatIfFails = true;
			this.timeoutMilliseconds = 20000;
		}
		/// <summary>
		///  <para>新しいインスタンスを生成します。</para>
		/// </summary>
		public HeaderTable(HeaderTable header) : base(header, StringComparer.OrdinalIgnoreCase)
		{
			// The base constructor copies only the entries, so the four settings fields are copied
			// here; the new table compares keys with OrdinalIgnoreCase.
			this.gzipEnabled = header.gzipEnabled;
			this.repeatIfFails = header.repeatIfFails;
			this.timeoutMilliseconds = header.timeoutMilliseconds;
			this.allowAutoRedirect = header.allowAutoRedirect;
		}
		/// <summary>
		///  <para>新しいインスタンスを生成します。</para>
		/// </summary>
		public HeaderTable(NameValueCollection c, bool removeNonAsciiChars, bool decode) : base(c.Count + 2, StringComparer.OrdinalIgnoreCase)
		{
			// Set the default value.
			this.gzipEnabled = true;
			// c must be non-null, because c.Count sizes the base dictionary before this body runs;
			// the defaults are set first because InsertUriQuery touches only entries.
			this.repeatIfFails = true;
			this.timeoutMilliseconds = 20000;

			// insert and decode.
			this.InsertUriQuery(c, removeNonAsciiChars, decode);
		}
		/// <summary>
		///  <para>新しいインスタンスを生成します。</para>
		/// </summary>
		public HeaderTable(int timeoutSeconds, string contentType = null, bool repeatIfFails = true) : this(ContentFormat.Default, timeoutSeconds, contentType, repeatIfFails)
		{
		}
		/// <summary>
		///  <para>The content type with the timeout in milliseconds (the newer form).</para>
		/// </summary>
		public HeaderTable(string contentType, int timeoutMillis = 20000, bool repeatIfFails = true) : this(ContentFormat.Binary, 0, contentType, repeatIfFails)
		{
			// The chained call passes 0 seconds, so the Timeout setter first stores 20000 and this
			// line then replaces it; for example 5000 stays 5000, while 0 or -1 gives 20000. This
			// overload passes ContentFormat.Binary, the seconds overload ContentFormat.Default.
			this.TimeoutMillis = timeoutMillis;
		}
		/// <summary>
		///  <para>新しいインスタンスを生成します。</para>
		/// </summary>
		public HeaderTable(ContentFormat format, int timeoutSeconds, string contentType = null, bool repeatIfFails = true) : this()
		{
			// Content-Type, Timeout, RepeatIfFails
			this.ContentType = "application/octet-stream";
			// Stored in CE as the decimal text of the enum's byte value.
			this.ContentFormat = format;
			// Seconds become milliseconds: 30 is stored as 30000, and 0 or less gives 20000.
			this.Timeout = timeoutSeconds;
			// Written to the field directly; the parameter has the same name, so the this
			// qualifier is needed.
			this.repeatIfFails = repeatIfFails;

			// Default setting
			if(contentType != null)
			{
				// Replaces the octet-stream value set above; Add overwrites, so no duplicate-key
				// error occurs.
				this.ContentType = contentType;
			}
		}

		/// <summary>
		///  <para>HeaderTableの空のインスタンスを取得します。</para>
		/// </summary>
		public static readonly HeaderTable Empty = new HeaderTable();

		/// <summary>
		/// Replaces each character outside printable ASCII (space through tilde) with 'X' and keeps
		/// the length, so "a\tb" becomes "aXb". A first scan returns the original string unchanged
		/// when nothing needs replacing, so a TextBuilder is taken only when needed.
		/// </summary>
		private static string RemoveNonAsciiChars(string value)
		{
			// Null and empty strings are returned as they are.
			if(StringUtil.IsNullOrEmpty(value))
			{
				return value;
			}

			bool hasInvalid = false;
			char c;
			for(int i = 0; i < value.Length; i++)
			{
				c = value[i];
				if((c >= ' ') && (c <= '~'))
				{
					continue;
				}

				hasInvalid = true;
				break;
			}

			if(hasInvalid)
			{
				// The rebuild starts from index 0, not from the first bad character, so the whole
				// string passes through the builder; the using block disposes the builder obtained
				// from InstanceProvider.
				using(var tb = InstanceProvider.Get<TextBuilder>())
				{
					for(int i = 0; i < value.Length; i++)
					{
						c = value[i];
						tb.Append(((c >= ' ') && (c <= '~')) ? c : 'X');
					}
					value = tb.ToString();
				}
			}

			return value;
		}

		/// <summary>
		///  <para>文字列を解析し、ヘッダーテーブルに変換します。</para>
		/// </summary>
		public static HeaderTable Parse(string value, bool urlDecode = true)
		{
			// Default separators are ';', '&' and '|', so "a=1;b=2&c=3" gives three entries.
			return HeaderTable.Parse(value, urlDecode, new[]{';', '&', '|'});
		}
		/// <summary>
		///  <para>文字列を解析し、ヘッダーテーブルに変換します。</para>
		/// </summary>
		public static HeaderTable Parse(string value, bool urlDecode, params char[] separators)
		{
			// Null or empty input returns the static Empty table, so every such call gets the same
			// instance.
			if(String.IsNullOrEmpty(value))
			{
				return HeaderTable.Empty;
			}

			// All the headers are inserted into the hash table.
			HeaderTable table = new HeaderTable();

			// Split keeps empty pieces. Those pieces, and any piece that does not split into
			// exactly two parts at '=', are dropped: "x=1=2" has three parts and is skipped, as is
			// "flag".
			foreach(string text in value.Split(separators))
			{
				// Separate the text by '='.
				string[] query = text.Split('=');

				// The query has to contain a name and a value.
				if(query.Length == 2)
				{
					// HeaderTable.Add overwrites, so a repeated name keeps its last value, with
					// names compared case-insensitively; only the value is URL-decoded.
					table.Add(query[0], !urlDecode ? query[1] : NetUtil.UrlDecode(query[1]));
				}
			}

			return table;
		}

		/// <summary>
		///   <para>サーバ間のみで利用されるトークンを取得または設定します。</para>
		/// </summary>
		public long RequestToken
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// A missing or non-numeric RT reads as 0 through GetInt64.
				return this.GetInt64(REQUEST_TOKEN, 0);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[REQUEST_TOKEN] = value.ToString();
			}
		}

		/// <summary>
		///   <para>要求と応答を対応づける数値を取得または設定します。</para>
		/// </summary>
		public long RequestID
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this.GetInt64(REQUEST_ID, 0);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[REQUEST_ID] = value.ToString();
			}
		}

		/// <summary>
		///   <para>コンテンツのエンコード形式を取得または設定します。</para>
		/// </summary>
		public ContentFormat ContentFormat
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// CE is parsed as an Int32 and cut to a byte before the enum cast, so "257" reads
				// as byte value 1; a missing CE gives byte 0.
				return (ContentFormat)(byte)this.GetInt32(CONTENT_ENCODING, 0);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[CONTENT_ENCODING] = ((byte)value).ToString(NumberFormatInfo.InvariantInfo);
			}
		}

		/// <summary>
		///   <para>プロトコルのバージョンを取得または設定します。</para>
		/// </summary>
		public int Version
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// A missing or non-numeric PV reads as 0, which HasVersion treats as no version.
				return this.GetInt32(PROTOCOL_VERSION, 0);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[PROTOCOL_VERSION] = value.ToString(NumberFormatInfo.InvariantInfo);
			}
		}

		/// <summary>
		///   <para>AESの暗号キーを取得または設定します。</para>
		/// </summary>
		public string CryptoKey
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// Returns null when CK is absent, because the indexer uses TryGetValue.
				return this[CRYPTO_KEY];
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[CRYPTO_KEY] = value;
			}
		}

		/// <summary>
		///   <para>リクエストに対してGZIP圧縮を行うかどうかを取得または設定します。</para>
		///   <para>レスポンスに対してはこの設定は無関係です。</para>
		/// </summary>
		public bool GZip
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// True only when GS equals "1" by StringUtil.IsEquals; a missing GS reads false.
				return StringUtil.IsEquals(this[GZIP_SEND], "1");
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				if(value)
				{
					base[GZIP_SEND] = "1";
				}
				else
				{
					// False removes GS instead of storing "0", so WriteTo writes no GS entry at
					// all.
					this.Remove(GZIP_SEND);
				}
			}
		}

		/// <summary>
		///   <para>ストリームにてGZIPの圧縮を行うかを設定します。</para>
		///   <para>リクエストとレスポンスの両方に有効です。</para>
		/// </summary>
		public bool GZipEnabled
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// Affects only the stream setting, not the GS entry that GZip reads.
				return this.gzipEnabled;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this.gzipEnabled = value;
			}
		}

		/// <summary>
		///   <para>メソッド名を設定します。</para>
		/// </summary>
		public string ServiceMethod
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this[SERVICE_METHOD];
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[SERVICE_METHOD] = value;
			}
		}

		/// <summary>
		///   <para>セッションIDを取得または設定します。</para>
		/// </summary>
		public string SessionID
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this[SESSION_ID];
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[SESSION_ID] = value;
			}
		}

		/// <summary>
		///   <para>セッションのタイムアウトを取得または設定します。</para>
		///   <para>0の場合、サーバ側でセッションタイムアウトが設定されます。</para>
		/// </summary>
		public int SessionTimeout
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this.GetInt32(SESSION_TIMEOUT, 0);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[SESSION_TIMEOUT] = value.ToString(NumberFormatInfo.InvariantInfo);
			}
		}

		/// <summary>
		///   <para>コメットサーバの識別情報を取得または設定します。</para>
		/// </summary>
		public string CometID
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this[COMET_ID];
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[COMET_ID] = value;
			}
		}

		/// <summary>
		///   <para>コメットサーバに登録するかどうかを取得または設定します。</para>
		/// </summary>
		public bool CometRegister
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// 未指定の場合は登録する。
				string value = this[HeaderTable.COMET_REGISTER];
				// A missing CR reads true. A present CR counts only when it equals "1", so "0" or
				// any other text reads false.
				return((value == null) || StringUtil.IsEquals(this[HeaderTable.COMET_REGISTER], "1"));
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				// Only true writes anything, and it writes "1"; assigning false leaves any
				// existing CR entry as it is.
				if(value)
				{
					base[HeaderTable.COMET_REGISTER] = "1";
				}
			}
		}

		/// <summary>
		///   <para>コメットサーバの有効時間を取得または設定します。</para>
		/// </summary>
		public int CometTimeout
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this.GetInt32(HeaderTable.COMET_TIMEOUT, 0);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[HeaderTable.COMET_TIMEOUT] = value.ToString(NumberFormatInfo.InvariantInfo);
			}
		}

		/// <summary>
		///   <para>受け取った最終イベント番号を取得または設定します。</para>
		///   <para>負の値は存在しません。ブラウザ側の問題を避けるため値の大きさは30bitに限定されます。</para>
		/// </summary>
		public int LastReadEventID
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this.GetInt32(HeaderTable.LAST_EVENT_ID, 0);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[HeaderTable.LAST_EVENT_ID] = value.ToString(NumberFormatInfo.InvariantInfo);
			}
		}

		/// <summary>
		///   <para>ROOM識別子を取得または設定します。</para>
		/// </summary>
		public Identifier RoomID
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// A missing RI passes null to Identifier.Parse.
				return Identifier.Parse(this[HeaderTable.ROOM_ID], false);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				// A null identifier stores a null value under RI instead of removing the key, so
				// ContainsKey stays true while the indexer returns null.
				base[HeaderTable.ROOM_ID] = !value.IsNull ? value.ToString() : null;
			}
		}

		/// <summary>
		///   <para>サーバIDを取得または設定します。</para>
		/// </summary>
		public int ServerID
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this.GetInt32(SERVER_ID, 0);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[SERVER_ID] = value.ToString(NumberFormatInfo.InvariantInfo);
			}
		}

		/// <summary>
		///   <para>サーバIDが指定されているかどうかを取得します。</para>
		/// </summary>
		public bool IsInternal
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// Only the presence of SE counts, so SE with any value, even text that will not
				// parse, marks the table internal.
				return (this.ContainsKey(SERVER_ID));
			}
		}

		/// <summary>
		///   <para>ユーザーIDを取得または設定します。</para>
		/// </summary>
		public long UserID
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				string value = this[HeaderTable.USER_ID];
				// Convert.ToInt64 throws on non-numeric text, unlike GetInt64, which falls back to
				// a default; only a missing UI gives 0.
				return(value != null ? Convert.ToInt64(value) : 0L);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[HeaderTable.USER_ID] = value.ToString(NumberFormatInfo.InvariantInfo);
			}
		}

		/// <summary>
		///   <para>コンテンツの送受信を行った時間を取得または設定します。</para>
		/// </summary>
		public DateTime Time
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// TI holds the number produced by DateTimeUtil.SubtractMainMilliseconds and is
				// read back through DateTimeUtil.FromMain; a missing TI reads as FromMain(0).
				return DateTimeUtil.FromMain(this.GetInt64(TIME, 0L));
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				base[TIME] = DateTimeUtil.SubtractMainMilliseconds(value).ToString(NumberFormatInfo.InvariantInfo);
			}
		}

		/// <summary>
		///   <para>コンテンツの送受信に要した時間を取得または設定します。</para>
		/// </summary>
		public TimeSpan Duration
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// This reads the stored number as milliseconds, matching the setter.
				return TimeSpan.FromMilliseconds(this.GetInt32(DURATION, 0));
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				// The span is cut to whole milliseconds, so 1.9 ms is stored as "1". Spans longer
				// than about 24.8 days exceed Int32 in this cast.
				base[DURATION] = ((int)value.TotalMilliseconds).ToString(NumberFormatInfo.InvariantInfo);
			}
		}

		/// <summary>
		///   <para>PPP識別子を取得または設定します。</para>
		/// </summary>
		public string GameKey
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this[GAME_ID];
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				// Add overwrites, so setting the property again replaces GI; a null value is
				// ignored.
				this.Add(GAME_ID, value);
			}
		}

		/// <summary>
		///   <para>突入ステージ番号を取得または設定します。</para>
		/// </summary>
		public short StageID
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				const string STAGE_ID = "ST";
				// ST has no public constant. A missing value, or text outside the Int16 range such
				// as "40000", reads as 0.
				return this.GetInt16(STAGE_ID, 0);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				const string STAGE_ID = "ST";
				// The short is boxed and stored through ToString in Add(name, object).
				this.Add(STAGE_ID, value);
			}
		}

		/// <summary>
		///  <para>指定されたキーに対応する値を取得します。</para>
		/// </summary>
		public new string this[string name]
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				string value;
				// This indexer hides the base indexer: a missing key returns null instead of
				// throwing. It has no setter, so code in this class writes through base[...].
				this.TryGetValue(name, out value);
				return value;
			}
		}

		/// <summary>
		///   <para>タイムアウト時に自動的にリトライを行うかどうかを取得または設定します。</para>
		/// </summary>
		public bool RepeatIfFails
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this.repeatIfFails;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this.repeatIfFails = value;
			}
		}

		/// <summary>
		/// Request timeout in milliseconds both ways; zero or less falls back to 20000 ms.
		/// </summary>
		public int TimeoutMillis
		{
			get { return this.timeoutMilliseconds; }
			// For example, 5000 stays 5000, while 0 or -3 becomes 20000.
			set { this.timeoutMilliseconds = value <= 0 ? 20000 : value; }
		}
		/// <summary>
		/// Status code of a response (the SC entry); 200 where there is none.
		/// </summary>
		public System.Net.HttpStatusCode StatusCode
		{
			// A missing SC reads as 200; an SC that is present but non-numeric reads as 0, the
			// default of GetInt32.
			get { return (System.Net.HttpStatusCode)(this.ContainsKey("SC") ? this.GetInt32("SC") : 200); }
			set { base["SC"] = ((int)value).ToString(NumberFormatInfo.InvariantInfo); }
		}
		/// <summary>
		///  <para>接続のタイムアウトを取得 (ミリ秒) または秒単位で設定します。</para>
		/// </summary>
		public int Timeout
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// Returns milliseconds although the setter takes seconds, so each Timeout =
				// Timeout multiplies by 1000: 30 becomes 30000 and then 30000000.
				return this.timeoutMilliseconds;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				// For example, 15 becomes 15000. There is no overflow check, so seconds above
				// 2147483 wrap in the default unchecked context.
				this.timeoutMilliseconds = (value > 0) ? (value * 1000) : 20000;
			}
		}

		/// <summary>
		///   <para> コンテンツの長さ (バイト数) を取得または設定します。</para>
		/// </summary>
		public int ContentLength
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				const string CONTENT_LENGTH = "Content-Length";
				// Full HTTP header names, not two-letter keys, so WriteTo and ToHeaderString leave
				// these entries out.
				return this.GetInt32(CONTENT_LENGTH, 0);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				const string CONTENT_LENGTH = "Content-Length";
				this.Add(CONTENT_LENGTH, value);
			}
		}

		/// <summary>
		///   <para>コンテンツのメディア型を取得または設定します。</para>
		/// </summary>
		public string ContentType
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				const string CONTENT_TYPE = "Content-Type";
				return this[CONTENT_TYPE];
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				const string CONTENT_TYPE = "Content-Type";
				// Add ignores a null value, so assigning null does not clear Content-Type.
				this.Add(CONTENT_TYPE, value);
			}
		}

		/// <summary>
		///   <para>データストリームの MIME エンコードを取得または設定します。</para>
		/// </summary>
		public string ContentEncoding
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				const string CONTENT_ENCODING = "Content-Encoding";
				return this[CONTENT_ENCODING];
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				const string CONTENT_ENCODING = "Content-Encoding";
				this.Add(CONTENT_ENCODING, value);
			}
		}

		/// <summary>
		///   <para> <see cref="T:System.Net.WebRequest"/> の作業対象となるリソースが持つ
		///   Accept ヘッダーの値を取得または設定します。</para>
		/// </summary>
		public string AcceptEncoding
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				const string ACCEPT_ENCODING = "Accept-Encoding";
				return this[ACCEPT_ENCODING];
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				const string ACCEPT_ENCODING = "Accept-Encoding";
				if(value == null)
				{
					// Unlike ContentType, null removes Accept-Encoding, so Fill clears it when the
					// source has none.
					this.Remove(ACCEPT_ENCODING);
				}
				else
				{
					base[ACCEPT_ENCODING] = value;
				}
			}
		}

		/// <summary>
		///   <para>HTTP Cache-Control ヘッダーの値を取得または設定します。</para>
		/// </summary>
		public string CacheControl
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				const string CACHE_CONTROL = "Cache-Control";
				return this[CACHE_CONTROL];
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				const string CACHE_CONTROL = "Cache-Control";
				// base[...] accepts null, so null stores an entry with a null value instead of
				// removing it.
				base[CACHE_CONTROL] = value;
			}
		}

		/// <summary>
		///   <para>HTTP Keep-Alive ヘッダーの値を取得または設定します。</para>
		/// </summary>
		public bool KeepAlive
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				const string KEEP_ALIVE = "Keep-Alive";
				// GetBoolean reads "true" or "1" as true; any other value, and a missing entry,
				// read false.
				return this.GetBoolean(KEEP_ALIVE, false);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				const string KEEP_ALIVE = "Keep-Alive";
				// bool.ToString stores "True" or "False", which GetBoolean compares with "true"
				// through StringUtil.IsEquals.
				this.Add(KEEP_ALIVE, value);
			}
		}

		/// <summary>
		///   <para>新しく作成された接続が保持する有効期間 (ミリ秒) を取得または設定します。</para>
		/// </summary>
		public int ConnectionLeaseTimeout
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				const string CONNECTION_LEASE_TIMEOUT = "ConnectionLeaseTimeout";
				// Reads -1 when the entry is missing or non-numeric.
				return this.GetInt32(CONNECTION_LEASE_TIMEOUT, -1);
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				const string CONNECTION_LEASE_TIMEOUT = "ConnectionLeaseTimeout";
				this.Add(CONNECTION_LEASE_TIMEOUT, value);
			}
		}

		/// <summary>
		///   <para>HTTP User-Agent ヘッダーの値を取得または設定します。</para>
		/// </summary>
		public string UserAgent
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				const string USER_AGENT = "User-Agent";
				return this[USER_AGENT];
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				const string USER_AGENT = "User-Agent";
				// Non-printable-ASCII characters are masked with 'X' before the value is stored; a
				// null value is ignored by Add.
				this.Add(USER_AGENT, RemoveNonAsciiChars(value));
			}
		}

		/// <summary>
		///   <para>ブラウザの情報を取得または設定します。</para>
		/// </summary>
		/// <value>UserAgent と日本語名が重複しています。</value>
		public string RefererUserAgent
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// UA is a two-letter key, so unlike User-Agent it is written to the header line.
				const string REFERER_USER_AGENT = "UA";
				return this[REFERER_USER_AGENT];
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				const string REFERER_USER_AGENT = "UA";
				this.Add(REFERER_USER_AGENT, value);
			}
		}

		/// <summary>
		///   <para>誰のIPアドレスかを取得または設定します。</para>
		/// </summary>
		public string IpAddress
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// This is the same key as USER_IP, so IpAddress and USER_IP read and write one
				// entry.
				const string USER_IP_ADDRESS = "IP";
				return this[USER_IP_ADDRESS];
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				const string USER_IP_ADDRESS = "IP";
				this.Add(USER_IP_ADDRESS, value);
			}
		}

		/// <summary>
		///  <para>要求の自動リダイレクトを許可するかどうかを示す値を取得または設定します。</para>
		/// </summary>
		public bool AllowAutoRedirect
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this.allowAutoRedirect;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this.allowAutoRedirect = value;
			}
		}
		/// <summary>
		///  <para>ヘッダー テーブルのインスタンスを再利用できるように初期化します。</para>
		/// </summary>
		public new void Clear()
		{
			// Removes all entries, then resets gzipEnabled and allowAutoRedirect; repeatIfFails
			// and the timeout keep their current values.
			base.Clear();

			// 既定の値を設定
			this.gzipEnabled = true;
			this.allowAutoRedirect = true;
		}
		/// <summary>
		/// The newer name of Insert.
		/// </summary>
		public void InsertRange(Dictionary<string, string> headers, bool removeNonAsciiChars = false, bool decode = false)
		{
			// Forwards to Insert and keeps its skip list and its options.
			this.Insert(headers, removeNonAsciiChars, decode);
		}
		/// <summary>
		/// The newer name of InsertHeader: reads a "Name1Value1|Name2Value2" header line.
		/// </summary>
		public void InsertRange(string headers)
		{
			// Forwards to InsertHeader, so the same two-character key rule and its exceptions
			// apply.
			this.InsertHeader(headers);
		}
		/// <summary>
		/// ヘッダーの情報を挿入します。
		/// </summary>
		public void Insert(Dictionary<string, string> headers, bool removeNonAsciiChars = false, bool decode = false)
		{
			// A null dictionary is ignored.
			if(headers == null)
			{
				return;
			}

			// ローカルで必要なヘッダを適用します。
			foreach(var entry in headers)
			{
				// These transport headers are skipped, so the source's length, cache, date, server
				// and CORS values never replace local ones. The switch is case-sensitive although
				// the table is not, so "content-length" is still copied.
				switch(entry.Key)
				{
					case "Content-Length":
					case "Cache-Control":
					case "Date":
					case "Server":
					case "Access-Control-Allow-Origin":
					{
						continue;	// next foreach
					}
					default:
					{
						// エントリを転送します。
						this.Add(entry.Key, entry.Value, removeNonAsciiChars, decode);
						break;
					}
				}
			}
		}
		/// <summary>
		/// ヘッダーの情報を挿入します。
		/// </summary>
		public void InsertUriHeader(NameValueCollection c, bool removeNonAsciiChars = false, bool decode = false)
		{
			// A null collection is ignored. NameValueCollection.Get joins the values of a repeated
			// key with commas, and Add drops a null key or value.
			if(c == null)
			{
				return;
			}

			// ローカルで必要なヘッダを適用します。
			for(int i = 0; i < c.Count; i++)
			{
				// ハッシュテーブルにパラメータを登録します。
				this.Add(c.GetKey(i), c.Get(i), removeNonAsciiChars, decode);
			}
		}
		/// <summary>
		/// ヘッダーの情報を挿入します。
		/// </summary>
		public void InsertUriQuery(NameValueCollection c, bool removeNonAsciiChars = false, bool decode = false)
		{
			if(c == null)
			{
				return;
			}

			// The NameValueCollection constructor uses this path; entries are copied by index in
			// the same way as InsertUriHeader.
			for(int i = 0; i < c.Count; i++)
			{
				// ハッシュテーブルにパラメータを登録します。
				this.Add(c.GetKey(i), c.Get(i), removeNonAsciiChars, decode);
			}
		}
		/// <summary>
		///  <para>Query文字列のパラメータを解析して挿入します。</para>
		/// </summary>
		/// <param name="query">Query文字列。</param>
		/// <remarks>
		///  Query文字列は、"?"から始まる必要があります。
		/// </remarks>
		public void InsertUriQuery(string query)
		{
			if(StringUtil.IsNullOrEmpty(query))
			{
				return;
			}

			// Both cursors start at 1 to skip the first character, which is taken to be '?'
			// without any check.
			int position = 1;
			int start = 1;

			while(start < query.Length)
			{
				// Get Name
				int end;
				// The loop stops when no '=' follows start, so trailing text without '=' is
				// ignored.
				if((end = query.IndexOf('=', start)) == -1)
				{
					break;
				}

				// A valueless name before this pair is skipped, so the name starts after its '&'.
				int ampersandIndex = query.LastIndexOf('&', end - 1, end - position);
				if(ampersandIndex != -1)
				{
					position = ampersandIndex + 1;
				}

				// Get Value
				if((start = query.IndexOf('&', end + 1)) == -1)
				{
					start = query.Length;
				}

				// Only the value is URL-decoded; the name is stored as written.
				this.Add(query.Substring(position, end - position), query.Substring(end + 1, start - (end + 1)), false, true);
				// Both cursors jump past the '&' that ended the value.
				position = start = start + 1;
			}

			// If parameters not found.
			if(position == 1)
			{
				// position stays 1 only when no pair was added, so the whole text after the first
				// character goes under the empty-string key: "?abc" stores "abc".
				this.Add(string.Empty, query.Substring(1), false, true);
			}
		}
		/// <summary>
		///  <para>ヘッダ文字列を解析して挿入します。</para>
		/// <code>
		///   Header := Headers
		///   Headers := Name Value ('|' Name Value)*
		///   Name := [A-Z][0-9a-zA-Z]{1}
		///   Value := ([<Any UTF-8 character> - '|'])*
		/// </code>
		/// </summary>
		public void InsertHeader(string headers)
		{
			// Null and empty input is ignored.
			if(StringUtil.IsNullOrEmpty(headers))
			{
				return;
			}

			int end = 0;
			int start = 0;

			// Each '|' segment is read as a two-character key followed by its value, so
			// "RQ12|SIabc" sets RQ=12 and SI=abc. A segment shorter than two characters, including
			// the empty one after a trailing '|', makes Substring throw.
			while(end < headers.Length)
			{
				if((end = headers.IndexOf('|', start)) == -1)
				{
					end = headers.Length;
				}

				// Keys are interned, as in Add, and assumed to be exactly two characters.
				string key = string.Intern(headers.Substring(start, 2));
				start += 2;

				// Values are stored raw, with no decoding or masking, and overwrite earlier
				// entries; a bare two-character segment such as "GS" stores an empty value.
				base[key] = headers.Substring(start, end - start);
				start = end + 1;
			}
		}
		/// <summary>
		///  <para>フォーム文字列を解析して挿入します。</para>
		/// </summary>
		public bool InsertForm(BinaryStream stream)
		{
			// A null or empty stream, or empty text, counts as success.
			if(BinaryStream.IsNullOrEmpty(stream))
			{
				return true;
			}

			string formString = stream.ToString();
			if(StringUtil.IsNullOrEmpty(formString))
			{
				return true;
			}

			int end;
			// position marks the start of the name; start searches for the next '&', and both move
			// past it together.
			int position = 0;
			int start = 0;

			while(start < formString.Length)
			{
				// Get Name
				if((end = formString.IndexOf('=', start)) == -1)
				{
					// A pair without '=' makes the method return false; pairs read before it are
					// already in the table.
					return false;
				}

				// Get Value
				if((start = formString.IndexOf('&', end + 1)) == -1)
				{
					start = formString.Length;
				}

				// For "a=1&b=2", the first pass finds '=' at 1 and '&' at 3 and adds a=1; position
				// and start become 4, and b=2 follows. Values are URL-decoded and names are not.
				this.Add(formString.Substring(position, end - position), formString.Substring(end + 1, start - (end + 1)), false, true);
				position = start = start + 1;
			}

			return true;
		}
		/// <summary>
		///  <para>ヘッダーテーブルの内容をストリームに書き込みます。</para>
		/// </summary>
		public void WriteTo(BinaryStream s, byte[] closer)
		{
			// Writes the same line format as ToHeaderString through s.WriteString, followed by the
			// given closer bytes.
			using(var tb = InstanceProvider.Get<TextBuilder>())
			{
				foreach(var item in this)
				{
					// Only two-character keys are written, so full HTTP header names and other
					// longer keys stay local.
					if(item.Key.Length != 2)
					{
						continue;
					}

					// Values are not escaped, and InsertHeader splits on every '|', so a value
					// must not contain '|' to be read back intact.
					tb.Append(item.Key).Append(item.Value).Append('|');
				}

				// Truncate last
				if(tb.Length > 0)
				{
					// Drops the trailing '|'; an empty table writes an empty string.
					tb.Length--;
				}

				s.WriteString(tb.ToString(), closer);
			}
		}
		/// <summary>
		/// Copies the protocol keys that a response needs from the request. RQ, MN, SI, PV and RI
		/// are copied even when missing in the source, which stores null. CE is copied only when
		/// present, so an existing local CE is kept. Accept-Encoding is removed when the source has
		/// none.
		/// </summary>
		internal void Fill(HeaderTable headers)
		{
			// プロトコルに従ってコピーします
			base[HeaderTable.REQUEST_ID] = headers[HeaderTable.REQUEST_ID];

			string value;
			if((value = headers[HeaderTable.CONTENT_ENCODING]) != null)
			{
				base[HeaderTable.CONTENT_ENCODING] = value;
			}

			base[HeaderTable.SERVICE_METHOD] = headers[HeaderTable.SERVICE_METHOD];
			base[HeaderTable.SESSION_ID] = headers[HeaderTable.SESSION_ID]; 
			base[HeaderTable.PROTOCOL_VERSION] = headers[HeaderTable.PROTOCOL_VERSION];
			base[HeaderTable.ROOM_ID] = headers[HeaderTable.ROOM_ID];

			// .Net standardなヘッダー
			this.AcceptEncoding = headers.AcceptEncoding;
		}
		/// <summary>
		///  <para>指定された名前と値をハッシュテーブルに設定します。既存の値は上書きされます。</para>
		/// </summary>
		public void Add(string name, object value, bool removeNonAsciiChars, bool decode)
		{
			// A null name or value is ignored, so setters that go through Add cannot clear an
			// entry.
			if((name == null) || (value == null))
			{
				return;
			}

			// Non-ASCII characters are stripped after URL decoding, so characters produced by
			// decoding are filtered too.
			string valueString = !decode ? value.ToString() : NetUtil.UrlDecode(value.ToString());
			// Unlike Dictionary.Add, this overwrites an existing key instead of throwing. Keys are
			// compared case-insensitively, so "rq" updates the RQ entry.
			base[string.Intern(name)] = (!removeNonAsciiChars) ? valueString : RemoveNonAsciiChars(valueString);
		}
		/// <summary>
		///  <para>指定された名前と値をハッシュテーブルに設定します。既存の値は上書きされます。</para>
		/// </summary>
		public void Add(string name, object value)
		{
			// Values of other types are stored through ToString, without decoding or masking.
			this.Add(name, value, false, false);
		}
		/// <summary>
		///  <para>Add-Behavior: 上書き</para>
		/// </summary>
		public new void Add(string name, string value)
		{
			// Hides Dictionary.Add, so calls on a HeaderTable reference overwrite. Calls through a
			// Dictionary<string, string> reference still reach the base Add, which throws on a
			// duplicate key.
			this.Add(name, value, false, false);
		}
		/// <summary>
		///  <para>指定したメタ データ名のエントリの値を取得します。</para>
		/// </summary>
		/// <param name="name">メタ データの名前</param>
		/// <param name="decode">デコードが必要な場合は<c>true</c>。</param>
		public string GetString(string name, bool decode = false)
		{
			// With decode set, the stored text is URL-decoded each time it is read; the stored
			// value does not change.
			return !decode ? this[name] : NetUtil.UrlDecode(this[name]);
		}
		/// <summary>
		///  <para>文字列の形式では長整数値を、指定したメタ データ名に格納されている数値情報へ変換します。</para>
		/// </summary>
		/// <param name="name">メタ データの名前</param>
		/// <param name="defaultValue">値の指定が存在しない場合に使用される値</param>
		public long GetInt64(string name, long defaultValue = 0)
		{
			long value;
			// A missing (null), non-numeric or out-of-range value returns defaultValue, so "abc"
			// gives the default.
			return !Int64.TryParse(this[name], out value) ? defaultValue : value;
		}
		/// <summary>
		///  <para>文字列の形式では整数値を、指定したメタ データ名に格納されている数値情報へ変換します。</para>
		/// </summary>
		/// <param name="name">メタ データの名前</param>
		/// <param name="defaultValue">値の指定が存在しない場合に使用される値</param>
		public int GetInt32(string name, int defaultValue = 0)
		{
			int value;
			// For example, "3000000000" overflows Int32 and returns defaultValue.
			return !Int32.TryParse(this[name], out value) ? defaultValue : value;
		}
		/// <summary>
		///  <para>文字列の形式では整数値を、指定したメタ データ名に格納されている数値情報へ変換します。</para>
		/// </summary>
		/// <param name="name">メタ データの名前</param>
		/// <param name="defaultValue">値の指定が存在しない場合に使用される値</param>
		public short GetInt16(string name, short defaultValue = 0)
		{
			short value;
			// The Int16 range is -32768 to 32767; anything outside it returns defaultValue.
			return !Int16.TryParse(this[name], out value) ? defaultValue : value;
		}
		/// <summary>
		///  <para>文字列の形式では整数値を、指定したメタ データ名に格納されている論理情報へ変換します。</para>
		/// </summary>
		/// <param name="name">メタ データの名前</param>
		/// <param name="defaultValue">値の指定が存在しない場合に使用される値</param>
		public bool GetBoolean(string name, bool defaultValue = false)
		{
			string value = this[name];
			if(value == null)
			{
				return defaultValue;
			}

			// Any present value other than "true" or "1" reads false, even when defaultValue is
			// true.
			return StringUtil.IsEquals(value, "true") || StringUtil.IsEquals(value, "1");
		}
		/// <summary>
		///  <para>文字列の形式では日付時刻値を、指定したメタ データ名格納されている値へ変換します。</para>
		/// </summary>
		/// <param name="name">メタ データの名前</param>
		/// <param name="defaultValue">値の指定が存在しない場合に使用される値</param>
		/// <param name="decode">デコードが必要な場合は<c>true</c>。</param>
		public DateTime GetDateTime(string name, DateTime defaultValue, bool decode = false)
		{
			if(this.ContainsKey(name))
			{
				string value = this.GetString(name, decode);

				long millisecond;
				// Whole numbers are taken as milliseconds added to DateTimeUtil.MainTime; any
				// other text goes to DateTime.TryParse.
				if(Int64.TryParse(value, out millisecond))
				{
					return DateTimeUtil.MainTime.AddMilliseconds(millisecond);
				}

				DateTime tmp;
				if(DateTime.TryParse(value, NumberFormatInfo.InvariantInfo, DateTimeStyles.None, out tmp))
				{
					return tmp;
				}
			}

			// Returned when the key is missing or the value parses neither way.
			return defaultValue;
		}

		/// <summary>
		///  <para>プロトコルバージョンを1以上に設定されているかを取得します。</para>
		/// </summary>
		public bool HasVersion()
		{
			// A missing or non-numeric PV reads as 0, so both cases count as no version.
			return this.Version > 0;
		}

		/// <summary>
		///  <para>Query文字列に変換します。</para>
		/// </summary>
		/// <param name="separator">クエリ区切り文字。</param>
		/// <remarks>
		///  頭に[?]はつきません。
		/// </remarks>
		public string ToQueryString(char separator = '&')
		{
			// Every entry is written, not only two-letter keys, in dictionary enumeration order
			// and without URL encoding; an empty table gives an empty string.
			using(var tb = InstanceProvider.Get<TextBuilder>())
			{
				foreach(var item in this)
				{
					tb.Append(item.Key).Append('=').Append(item.Value).Append(separator);
				}

				if(tb.Length > 0)
				{
					// Drops the separator after the last pair.
					tb.Length--;
				}
				return tb.ToString();
			}
		}

		/// <summary>
		///  <para>Header文字列に変換します。</para>
		/// </summary>
		public string ToHeaderString()
		{
			using(var tb = InstanceProvider.Get<TextBuilder>())
			{
				foreach(var item in this)
				{
					// IDは2文字に限定されます。
					if(item.Key.Length != 2)
					{
						continue;
					}

					// RQ=12 and SI=abc become "RQ12|SIabc", the form InsertHeader reads.
					tb.Append(item.Key).Append(item.Value).Append('|');
				}

				// "|"を消去します。
				if(tb.Length > 0)
				{
					tb.Length--;
				}

				return tb.ToString();
			}
		}
	}
}
