using System.IO;
using Drarorel.Collections;
using Drarorel.Compression;
using Drarorel.Runtime;

namespace Drarorel.Utilities {
	public static class CompressionUtil {
		#region	Field && Property

		/// <summary>
		/// Both thresholds can be changed only from inside this assembly and are read on every
		/// IsGzipped call.
		/// </summary>
		private static int compressBytesLength = 512;
		private static int compressInternalBytesLength = 1024;

		public static int CompressBytesLength {
			get { return compressBytesLength; }
			internal set { compressBytesLength = value; }
		}

		/// <summary>
		/// The newer name of CompressBytesLength, set from the communication section.
		/// </summary>
		public static int ThresholdBytes {
			get { return compressBytesLength; }
			internal set { compressBytesLength = value; }
		}
		public static int CompressInternalBytesLength {
			get { return compressInternalBytesLength; }
			internal set { compressInternalBytesLength = value; }
		}

		#endregion

		/// <summary>
		/// Determines whether the specified http properties is gzipped.
		/// </summary>
		/// <param name="headers">The http headers.</param>
		/// <param name="stream">The stream.</param>
		/// <returns>
		/// <c>true</c> if the specified http properties is gzipped; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsGzipped(HeaderTable headers, BinaryStream stream) {
			// Compression is chosen only when the client accepts gzip and the body exceeds the
			// threshold: 512 bytes for external requests, 1024 for internal ones by default. A
			// body exactly at the threshold is sent as is. headers must not be null, since it is
			// read whenever stream is not null.
			return stream != null
				   && StringUtil.Contains(headers.AcceptEncoding, "gzip")
				   && stream.Length32 > (!headers.IsInternal ? compressBytesLength : compressInternalBytesLength);
		}

		/// <summary>
		/// Determines whether [is gzip] [the specified value].
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>
		/// <c>true</c> if [is gzip] [the specified value]; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsGzip(byte[] value) {
			// magic number: ID1 & ID2
			return value != null
			       && value.Length >= 2
			       && value[0] == 0x1f
			       && value[1] == 0x8b;
		}

		#region To compress

		/// <summary>
		/// http://www.codeproject.com/Articles/19591/Easy-Zip-A-C-Library-for-Simple-Zipping
		/// </summary>
		public static void Compress(BinaryStream input, BinaryStream output, bool deflate = false) {
			// An empty or null input writes nothing to output and returns without error.
			if(BinaryStream.IsNullOrEmpty(input))
				return;

			// The encoder is disposed after each call, so no instance is kept between calls.
			using(var encoder = GetEncoder(deflate))
				encoder.Compress(input, output);
		}

		public static void Compress(byte[] input, BinaryStream output, bool deflate = false) {
			if(CollectionUtil.IsNullOrEmpty(input))
				return;

			using(var encoder = GetEncoder(deflate))
				encoder.Compress(input, 0, input.Length, output);
		}

		/// <summary>
		/// http://www.codeproject.com/Articles/19591/Easy-Zip-A-C-Library-for-Simple-Zipping
		/// </summary>
		public static byte[] Compress(BinaryStream input, bool deflate = false) {
			byte[] data;
			using(var output = BinaryStream.GetFactory()) {
				Compress(input, output, deflate);
				// A null or empty input still leaves this to return whatever ToArray gives for an
				// output that was never written to.
				data = output.ToArray(0, 0);
			}
			return data;
		}

		public static byte[] Compress(this byte[] input, bool deflate = false) {
			byte[] data;
			using(var output = BinaryStream.GetFactory()) {
				Compress(input, output, deflate);
				data = output.ToArray(0, 0);
			}
			return data;
		}

		#endregion

		#region To decompress

		/// <summary>
		/// http://www.codeproject.com/Articles/19591/Easy-Zip-A-C-Library-for-Simple-Zipping
		/// </summary>
		public static void Decompress(BinaryStream input, BinaryStream output, bool deflate = false) {
			if(BinaryStream.IsNullOrEmpty(input))
				return;

			using(var decoder = GetDecorer(deflate))
				decoder.Decompress(input, output);
		}

		public static void Decompress(byte[] input, BinaryStream output, bool deflate = false) {
			if(CollectionUtil.IsNullOrEmpty(input))
				return;

			using(var decoder = GetDecorer(deflate))
				decoder.Decompress(input, output);
		}

		/// <summary>
		/// http://www.codeproject.com/Articles/19591/Easy-Zip-A-C-Library-for-Simple-Zipping
		/// </summary>
		public static byte[] Decompress(this byte[] input, bool deflate = false) {
			byte[] data = null;

			using(var output = BinaryStream.GetFactory()) {
				Decompress(input, output, deflate);
				data = output.ToArray(0, 0);
			}

			return data;
		}

		/// <summary>
		/// zlib reference: http://subversion.assembla.com/svn/cblibs/trunk/compress/fzlib.c
		/// </summary>
		public static void DecompressZ(BinaryStream input, BinaryStream output) {
			// The zlib header is two bytes, CMF then FLG, so anything shorter is ignored and
			// output is left untouched.
			if(BinaryStream.IsNullOrEmpty(input) || input.Length < 2)
				return;

			// Reading always starts from the beginning of the stream, whatever its current
			// position; the decoder then reads on from just past the header.
			input.Seek(0, SeekOrigin.Begin);
			byte cmf = (byte) input.ReadByte(); // Compression method and flags
			byte flg = (byte) input.ReadByte(); // Flags

			// FG_DICT
			if((flg & 32) == 1) {
				// 忽略 dictionary The DICT flag refers to a digest
				// of an external dictionary. Such a dictionary has to
				// be transported separately. In this case we can’t read it
				// anyway, so we ignore it by skipping the next 4 bytes.
				input.Seek(4, SeekOrigin.Begin);
			}

			using(var decoder = InstanceProvider.Get<ZLibDecoder>())
				decoder.Decompress(input, output);
		}

		#endregion

		#region Internal

		/// <summary>
		/// The gzip encoder is cast to DeflateEncoder so both choices share one return type; gzip
		/// is the default when deflate is false.
		/// </summary>
		private static DeflateEncoder GetEncoder(bool deflate) {
			return deflate
				? InstanceProvider.Get<DeflateEncoder>()
				: (DeflateEncoder) InstanceProvider.Get<GZipEncoder>();
		}

		private static DeflateDecoder GetDecorer(bool deflate) {
			return deflate
				? InstanceProvider.Get<DeflateDecoder>()
				: (DeflateDecoder) InstanceProvider.Get<GZipDecoder>();
		}

		#endregion
	}
}
