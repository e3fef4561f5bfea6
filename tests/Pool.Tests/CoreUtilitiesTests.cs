/*
 * Unit tests for the shared utilities: text and byte decoding, exception messages, collection
 * helpers, BinaryStream framing and pooling, compression, hashing and decryption, identifiers,
 * tables, JSON, headers, type lookup and paging. Each test builds its own inputs and checks the
 * results with xUnit asserts. Tests that use CompressionUtil or HeaderTable first put the needed
 * types into InstanceProvider's locator through the reflective Register helper. That helper skips
 * types already present, so the order in which tests run and repeated calls do not matter.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Net.Sockets;
using Drarorel.Runtime;
using Drarorel.SDK.Utilities;
using Drarorel.Serialization.Json;
using Drarorel.Utilities;
using Xunit;

namespace Pool.Tests
{
    public class CoreUtilitiesTests
    {
        /// <summary>
        /// Guards Register so that its check and its registration happen as one step when several
        /// callers register at once.
        /// </summary>
        private static readonly object registerLock = new object();

        // CompressionUtil takes its coders from InstanceProvider, as the framework registers them
        // at start; here they are registered once in the provider's locator.
        private static void RegisterCoders()
        {
            // The five coder types are looked up by name in the assembly that holds
            // CompressionUtil; throwOnError is true, so a missing type fails the test at once
            // instead of passing null on.
            foreach (string name in new[] { "DeflateEncoder", "GZipEncoder", "DeflateDecoder", "GZipDecoder", "ZLibDecoder" })
            {
                Register(typeof(CompressionUtil).Assembly.GetType("Drarorel.Compression." + name, true));
            }
        }

        private static byte[] Sample()
        {
            // Two hundred copies of one short JSON text make an input repetitive enough that gzip
            // output must come out smaller, which the gzip test relies on.
            return Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("{\"result\":[1,2,3],\"name\":\"pool\"}", 200)));
        }

        [Fact]
        public void StringUtil_DecodesHttpLineBytesByMode()
        {
            // In Latin-1 every character is one byte, so offsets count characters: "X-Name" is
            // bytes 0 to 5, ": " is 6 and 7, "Café" is 8 to 11, and CR LF are 12 and 13.
            byte[] line = Encoding.Latin1.GetBytes("X-Name: Caf\u00e9\r\n");
            Assert.Equal("Caf\u00e9", StringUtil.ToString(line, EncodingMode.Ansi, 8, 4));
            Assert.Equal("X-Name", StringUtil.ToString(line, EncodingMode.Ansi, 0, 6));
            // A count of -1 reads to the end of the array, so offset 8 yields "Café" plus the
            // trailing CR LF.
            Assert.Equal("Caf\u00e9\r\n", line.ToString(EncodingMode.Ansi, 8, -1));
            // Hex mode writes two upper-case digits per byte: 'X' is 0x58 and '-' is 0x2D.
            Assert.Equal("582D", line.ToString(EncodingMode.Hex, 0, 2));
            Assert.Equal(line, StringUtil.ToBytes(StringUtil.ToString(line, EncodingMode.Base64), EncodingMode.Base64));
            // Without a mode argument the bytes are read as UTF-8, so the two-byte é comes back as
            // one character.
            Assert.Equal("h\u00e9", StringUtil.ToString(Encoding.UTF8.GetBytes("h\u00e9")));
            Assert.Null(StringUtil.ToString(null, EncodingMode.Utf8, 0, -1));
        }

        [Fact]
        public void StringUtil_ExtensionFormsCapTextAndTurnEmptyIntoNull()
        {
            string empty = "";
            Assert.True(empty.IsNullOrEmpty());
            Assert.False("x".IsNullOrEmpty());
            Assert.Null(empty.NullIfEmpty());
            Assert.True(".LOG".IsEquals(".log", true));
            Assert.False(".LOG".IsEquals(".log"));
            // Trim(n) cuts text to at most n characters and leaves shorter text unchanged.
            Assert.Equal("abc", "abcdef".Trim(3));
            Assert.Equal("ab", "ab".Trim(3));
            Assert.Equal("a/b/c.txt", @"a\b/c.txt".ConvertToUnixPathDelimiters());
            Assert.True("a?b".ContainsPtr("?"));
        }

        [Fact]
        public void ExceptionUtil_MessagesInnermostFirstWithoutTheSavedTrace()
        {
            var outer = new InvalidOperationException("outer", new ArgumentException("inner"));
            ExceptionUtil.Create(outer, new Item("code", 7));
            outer.Data["trace"] = "saved";
            string nl = Environment.NewLine;

            Assert.Equal("#1 inner" + nl + nl + "#2 outer" + nl + "code: 7" + nl, outer.ToMessage());
            Assert.Contains("saved", outer.ToTrace());
            Assert.Equal("?.? [InvalidOperationException]", outer.ToHeader());
        }

        [Fact]
        public void CollectionHelpers_CutJoinAndMergeWithoutDuplicates()
        {
            string[] dirs = "a/b/file.txt".Split('/');
            // Splitting gives "a", "b", "file.txt"; SubArray(0, 2) drops the last segment, so
            // joining with '/' leaves "a/b".
            Assert.Equal("a/b", dirs.SubArray(0, dirs.Length - 1).Join('/'));
            Assert.Equal("file.txt", dirs.Last());

            var target = new System.Collections.Generic.List<int> { 1, 2 };
            // UniqueConcat appends only values not already present: 2 is skipped, and 3 is added
            // once even though it appears twice.
            target.UniqueConcat(new[] { 2, 3, 3 });
            Assert.Equal(new[] { 1, 2, 3 }, target.ToArray());

            var first = new System.Collections.Generic.Dictionary<string, object> { { "a", 1 }, { "b", 2 } };
            var merged = first.Concat(new System.Collections.Generic.Dictionary<string, object> { { "b", 3 } });
            Assert.Equal(3, merged["b"]);
            Assert.Equal(2, first["b"]);
            Assert.Equal(0d, double.NaN.ToReal());
        }

        [Fact]
        public void BinaryStream_FramesTcpHeaderAndReadsHeaderLine()
        {
            var stream = new BinaryStream();
            byte[] payload = Encoding.UTF8.GetBytes("RQ7|CE2\r\n{}");
            // WriteHeader takes four bytes, so the 11-byte payload gives a 15-byte frame. A count
            // of -1 in Write copies the whole payload.
            stream.WriteHeader(payload.Length, OpCodes.Events);
            stream.Write(payload, 0, -1);

            byte[] frame = stream.ToArray();
            OpCodes code;
            Assert.Equal(4 + payload.Length, frame.Length);
            Assert.Equal(payload.Length, TcpHelper.ParseHeader(frame, out code));
            Assert.Equal(OpCodes.Events, code);

            // Position 4 skips the frame header, so reading starts at the request line.
            stream.Position32 = 4;
            bool notFound;
            // The read returns the text before the delimiter and moves past it to position 13,
            // where "{}" begins.
            Assert.Equal("RQ7|CE2", stream.ReadString(NetUtil.HEADER_DELIMITER, false, out notFound));
            Assert.False(notFound);
            Assert.Equal("{}", Encoding.UTF8.GetString(stream.GetBuffer(), stream.Position32, stream.Length32 - stream.Position32));

            // No delimiter follows "{}", so the read returns empty, sets notFound, and leaves the
            // position at 13 (15 - 2).
            Assert.Equal(string.Empty, stream.ReadString(NetUtil.HEADER_DELIMITER, false, out notFound));
            Assert.True(notFound);
            Assert.Equal(frame.Length - 2, stream.Position32);
        }

        [Fact]
        public void BinaryStream_KeepsBytesFilledIntoItsBufferAndComesBackEmptyFromThePool()
        {
            var stream = BinaryStream.GetFactory();
            // Capacity is reserved first so that bytes can be stored straight into the buffer;
            // raising Length32 by 2 then makes them part of the content.
            stream.EnsureCapacity(3);
            stream.GetBuffer()[0] = 7;
            stream.GetBuffer()[1] = 8;
            stream.Length32 += 2;
            Assert.Equal(new byte[] { 7, 8 }, stream.ToArray());

            var copy = BinaryStream.GetFactory();
            // A count of -1 copies the whole source, and the target's position moves forward by
            // the 2 bytes written.
            copy.WriteFrom(stream, -1);
            Assert.Equal(2, copy.Position32);
            // With a count of 0, ToArray returns the content from the offset to the end.
            Assert.Equal(new byte[] { 7, 8 }, copy.ToArray(0, 0));

            stream.Dispose();
            // Calling Dispose a second time must not throw.
            stream.Dispose();
            var reused = BinaryStream.GetFactory();
            var other = BinaryStream.GetFactory();
            Assert.NotSame(reused, other);
            // Streams handed out by the factory are distinct objects, and one taken after a
            // dispose starts empty.
            Assert.True(BinaryStream.IsNullOrEmpty(reused));
        }

        [Fact]
        public void CompressionUtil_GzipRoundTripMatchesTheStandardFormat()
        {
            // CompressionUtil gets its coders from InstanceProvider, so they must be registered
            // before any compress or decompress call.
            RegisterCoders();
            byte[] input = Sample();

            byte[] packed = CompressionUtil.Compress(input);
            Assert.True(CompressionUtil.IsGzip(packed));
            Assert.True(packed.Length < input.Length);
            Assert.Equal(input, CompressionUtil.Decompress(packed));

            // Reading the output with the platform's GZipStream shows that it is standard gzip,
            // not a private format.
            using (var gzip = new GZipStream(new MemoryStream(packed), CompressionMode.Decompress))
            using (var plain = new MemoryStream())
            {
                gzip.CopyTo(plain);
                Assert.Equal(input, plain.ToArray());
            }
        }

        [Fact]
        public void CompressionUtil_DeflateAndZlibRoundTrip()
        {
            RegisterCoders();
            byte[] input = Sample();

            Assert.Equal(input, CompressionUtil.Decompress(CompressionUtil.Compress(input, true), true));

            var zlib = new MemoryStream();
            // leaveOpen is true so that zlib remains readable afterwards. Disposing the ZLibStream
            // flushes the final block and the trailer before the bytes are taken.
            using (var z = new ZLibStream(zlib, CompressionLevel.Optimal, true)) z.Write(input, 0, input.Length);
            var output = BinaryStream.GetFactory();
            CompressionUtil.DecompressZ(new BinaryStream(zlib.ToArray()), output);
            Assert.Equal(input, output.ToArray());
        }

        [Fact]
        public void CryptoUtil_HashesAndDecodesTheCryptoKeyBody()
        {
            Assert.Equal(0xCBF43926u, CryptoUtil.ComputeCrc32("123456789"));
            Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", CryptoUtil.ComputeMd5(""));
            Assert.Equal("9294727a3638bb1c13f48ef8158bfc9d", CryptoUtil.ComputeHmacMd5(Enumerable.Repeat((byte)0x0b, 16).ToArray(), "Hi There"));

            // The key is bytes 1 to 16 and the IV is bytes 100 to 115. EncryptCbc pads with PKCS7,
            // so the 12-byte plaintext becomes one 16-byte block.
            byte[] key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            byte[] iv = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();
            byte[] cipher;
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes("{\"result\":1}"), iv);
            }
            // The stream holds a 5-byte header line ("CK1" plus CR LF), then the 16-byte IV, then
            // the ciphertext; position 5 marks where the encrypted body starts.
            var stream = new BinaryStream(Encoding.UTF8.GetBytes("CK1\r\n").Concat(iv).Concat(cipher).ToArray());
            stream.Position32 = 5;
            string error;

            // With a key other than the one used to encrypt, Decode fails, sets an error, and
            // leaves the stream at its full length.
            Assert.False(CryptoUtil.Decode(Convert.ToBase64String(new byte[16]), stream, out error));
            Assert.NotNull(error);
            Assert.Equal(5 + 16 + cipher.Length, stream.Length32);

            // With the right key, the IV and ciphertext are replaced by the plaintext after the
            // header, and the position stays at 5.
            Assert.True(CryptoUtil.Decode(Convert.ToBase64String(key), stream, out error));
            Assert.Equal(5, stream.Position32);
            Assert.Equal("CK1\r\n{\"result\":1}", stream.ToString());
        }

        [Fact]
        public void Identifier_ParsesDecimalTextAndTreatsUndefinedAsNull()
        {
            Assert.Equal(42L, Identifier.Parse("42", true).Index);
            // Leading whitespace is accepted when parsing decimal text.
            Assert.Equal("42", Identifier.Parse(" 42", true).ToString());
            Assert.True(Identifier.Parse("room", false).IsNull);
            Assert.True(default(Identifier).IsNull);
            Assert.Throws<FormatException>(() => Identifier.Parse("room", true));
        }

        [Fact]
        public void SyncTable_ValuesAreASnapshotAndMissingKeysGiveDefault()
        {
            // The comparer ignores case, so "A" finds the entry added as "a".
            var table = new SyncTable<string, Item32>(4, StringComparer.OrdinalIgnoreCase);
            table.Add("a", new Item32("a", 1));
            // Values returns a snapshot, so the later add of "b" does not show up in this
            // collection.
            Collection<Item32> values = table.Values;
            table.Add("b", new Item32("b", 2));

            Assert.Single(values);
            Assert.Equal(2, table.Values.Count);
            Assert.Equal(1, table.GetValue("A").Value);
            Assert.Null(table.GetValue("c"));
            Assert.True(new Collection<int>().IsNullOrEmpty());
        }

        [Fact]
        public void JsonSerializer_RoundTripsAnItem()
        {
            var builder = new JsonBuilder();
            builder.Serialize(0, new Item32("tsid", 12), null);
            string json = builder.ToString();

            var parser = new JsonParser();
            parser.Deserialize(0, json);
            Item32 item = parser.To<Item32>();

            Assert.Equal("tsid", item.Name);
            Assert.Equal(12, item.Value);
        }

        [Fact]
        public void HeaderTable_FiltersTheCharactersThatDecodingGivesAndKeepsPlainValues()
        {
            Register(typeof(TextBuilder));
            var headers = new HeaderTable();
            // The value decodes to 'a', a line feed, 'b', é (UTF-8 C3 A9), a space from '+', and
            // 'c'. The table stores "aXbX c", so the line feed and é each become 'X'.
            headers.Add("q", "a%0Ab%C3%A9+c", true, true);
            headers.Add("p", "plain-1", true, true);

            Assert.Equal("aXbX c", headers["q"]);
            Assert.Equal("plain-1", headers["p"]);
        }

        [Fact]
        public void TypeUtil_ListValueTypeOfACollectionNotDerivedFromListIsItsItemType()
        {
            Assert.Equal(typeof(int), TypeUtil.GetTypeOfListValue(typeof(System.Collections.ObjectModel.Collection<int>)));
            // ArrayList has no item type, so no type is returned.
            Assert.Null(TypeUtil.GetTypeOfListValue(typeof(System.Collections.ArrayList)));
        }

        [Fact]
        public void PagedCollection_KeepsTheTotalCountItIsGivenBesideThePage()
        {
            var all = new Collection<Item32> { new Item32("a", 1), new Item32("b", 2), new Item32("c", 3), new Item32("d", 4), new Item32("e", 5) };
            // The total 5 is passed in separately from the page arguments 1 and 2, which select
            // "c" and "d".
            var page = new Drarorel.Results.PagedCollection<Item32>(5, all, 1, 2);

            Assert.Equal(5, page.Count);
            Assert.Equal(new[] { "c", "d" }, page.Items.Select(i => i.Name));
        }

        // Registers a pooled type in the provider's locator, as the framework does at start.
        internal static void Register(Type type)
        {
            // Reflection reaches the private static locator field and calls its parameterless
            // generic Register<T>. The TryGet check skips types that are already registered, so
            // calling this more than once is harmless.
            lock (registerLock)
            {
                object locator = typeof(InstanceProvider).GetField("locator", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                MethodInfo register = locator.GetType().GetMethods().First(m => m.Name == "Register" && m.IsGenericMethodDefinition && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 0);
                if (InstanceProvider.TryGet<object>(type) == null) register.MakeGenericMethod(type).Invoke(locator, null);
            }
        }
    }
}
