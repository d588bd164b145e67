using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace Program.Tests.GalvaRio
{
    /// <summary>A plain MonoBehaviour to run the library's coroutines on.</summary>
    public class TestContext : MonoBehaviour { }

    /// <summary>Fresh engine, a temporary persistentDataPath and a loopback server for each test.</summary>
    public abstract class GalvaRioTestBase : IDisposable
    {
        protected readonly string dataPath;
        protected readonly LoopbackHttpServer server = new LoopbackHttpServer();
        protected readonly TestContext context;

        protected GalvaRioTestBase()
        {
            // The host is reset before anything else, so objects and state from an earlier test
            // are gone before the new data path and context are set up.
            Host.Reset();
            dataPath = Path.Combine(Path.GetTempPath(), "galvario-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            Host.persistentDataPath = dataPath;
            // Statics of the library's assembly are reset, so caches and singletons from an
            // earlier test do not carry over.
            App.AppSession.ResetStatics(typeof(global::GalvaRio.GalvaRioUtility).Assembly);
            // Created after both resets, so it lives in the fresh host.
            context = new GameObject("context").AddComponent<TestContext>();
        }

        public void Dispose()
        {
            server.Dispose();
            Host.Reset();
            // An IOException while deleting the temporary folder is swallowed, so a file still
            // open does not fail an otherwise passing test.
            try { Directory.Delete(dataPath, true); } catch (IOException) { }
        }

        /// <summary>Sets a (serialized, usually private) field, as Unity's deserializer would.</summary>
        protected static void SetField(object target, string name, object value)
        {
            // Walks up the base types because GetField with these flags does not return private
            // fields declared in a base class.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null) { field.SetValue(target, value); return; }
            }
            // Reached only when no type in the chain declares the field.
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>A real grey RGB PNG of the given size.</summary>
        protected static byte[] Png(int width, int height)
        {
            // Each row is one filter byte followed by three bytes per pixel; for a 4×2 image this
            // is 2 × (1 + 12) = 26 bytes.
            var raw = new byte[height * (1 + width * 3)];
            // The first byte of each row is 0 (filter type None) and every colour byte is 128,
            // giving a uniform grey.
            for (int i = 0; i < raw.Length; i++) raw[i] = (byte)(i % (1 + width * 3) == 0 ? 0 : 128);
            var zipped = new MemoryStream();
            // leaveOpen is true so that disposing the zlib stream flushes it while zipped stays
            // readable for ToArray.
            using (var z = new ZLibStream(zipped, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            // The PNG file signature is written first, then the IHDR, IDAT and IEND chunks in the
            // order the format requires.
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            // Big-endian width and height, then a bit depth of 8 and a colour type of 2
            // (truecolour RGB); compression, filter and interlace stay 0.
            WriteInt(ihdr, 0, width); WriteInt(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 2;
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", zipped.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            // Chunk layout: a 4-byte length, a 4-byte type, the data, and a 4-byte CRC, hence 12
            // bytes beyond the data.
            var buffer = new byte[12 + data.Length];
            WriteInt(buffer, 0, data.Length);
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(buffer, 4);
            data.CopyTo(buffer, 8);
            // A standard CRC-32 over the type and data bytes only (offsets 4 up to 8 + length), as
            // PNG defines, with the reflected polynomial and an initial value of all ones.
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= buffer[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            // The final inversion completes the CRC-32, which is stored big-endian after the data.
            WriteInt(buffer, 8 + data.Length, (int)~crc);
            stream.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Writes the value big-endian, the byte order that all PNG integers use.
        /// </summary>
        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24); buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8); buffer[offset + 3] = (byte)value;
        }
    }
}
