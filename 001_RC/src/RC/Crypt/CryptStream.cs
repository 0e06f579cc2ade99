using System.IO;
using UnityEngine;

namespace RC.Crypt
{
    public class CryptUtils
    {
        public CryptUtils()
        {
        }

        /// <summary>
        /// Decodes the whole array from offset 0, then reads it as text with StreamReader's default
        /// UTF-8 decoding, which a byte-order mark can override.
        /// </summary>
        public static string DecryptString(byte[] source, ulong xorKey)
        {
            var mstream = new MemoryStream(source);
            var cryptStream = new CryptStream(mstream, CryptMode.Decrypt, xorKey);

            return new StreamReader(cryptStream).ReadToEnd();
        }

        /// <summary>
        /// The XOR result is cast to char, so only the low 16 bits of the key matter, and applying
        /// the method twice with the same key returns the input.
        /// </summary>
        public static string CryptDecriptString(string source, ulong xorKey)
        {
            string resultStr = source;
            char[] chars = resultStr.ToCharArray();

            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = (char)((ushort) chars[i] ^ xorKey);
            }
            
            // Rebuilds the string by inserting each char at its own index, giving the same
            // sequence as the array.
            var resultString = string.Empty;
            for (int i = 0; i < chars.Length; i++)
            {
                resultString = resultString.Insert(i, char.ToString(chars[i]));
            }

            return resultString;
        }
    }

    public class CryptStream : Stream
    {
        private Stream _baseStream;
        private CryptMode _mode;
        /// <summary>
        /// Length captured at construction; Decrypt clamps reads against this value, not the live
        /// length.
        /// </summary>
        private long _baseStreamLength;
        /// <summary>
        /// Used in turn by offset; key bits above the low 32 are ignored.
        /// </summary>
        private byte[] _xorKey = new byte[4];

        public CryptStream(Stream stream, CryptMode mode, ulong xorKey)
        {
            _baseStream = stream;
            _mode = mode;
            // Least significant byte first: for key 0x0A0B0C0D the bytes are 0x0D, 0x0C, 0x0B,
            // 0x0A.
            _xorKey[0] = (byte)(xorKey & 0xFFUL);
            _xorKey[1] = (byte)((xorKey & 0xFF00UL) >> 8);
            _xorKey[2] = (byte)((xorKey & 0xFF0000UL) >> 16);
            _xorKey[3] = (byte)((xorKey & 0xFF000000UL) >> 24);
            _baseStreamLength = _baseStream.Length;
        }

        /// <summary>
        /// Reading is advertised only in Decrypt mode and writing only in Crypt mode; seeking,
        /// length and position pass straight through.
        /// </summary>
        public override bool CanRead
        {
            get 
            { 
                return (_mode == CryptMode.Decrypt) && _baseStream.CanRead; 
            }
        }

        public override bool CanSeek
        {
            get
            {
                return _baseStream.CanSeek;
            }
        }

        public override bool CanWrite
        {
            get 
            { 
                return (_mode == CryptMode.Crypt) && _baseStream.CanWrite;
            }
        }

        public override long Length
        {
            get
            {
                return _baseStream.Length;
            }
        }

        public override long Position
        {
            get
            {
                return _baseStream.Position;
            }
            set
            {
                _baseStream.Position = value;
            }
        }

        public override void Flush()
        {
            _baseStream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _baseStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            _baseStream.SetLength(value);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _Decrypt(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _Crypt(buffer, offset, count);
        }

        private int _Crypt(byte[] buffer, int offset, int count)
        {
            for (int i = 0;i < count;++i)
            {
                // Position is read before each WriteByte, so every byte gets its own base-stream
                // offset.
                long pos = Position;
                byte encryptedByte = buffer[offset + i];
                // Wraps mod 256: byte 10 at offset 5 becomes 215 before the XOR with key[1].
                byte nextByte = (byte)(encryptedByte + ((byte)200) + pos);
                nextByte = _XorByte(nextByte, pos);
                _baseStream.WriteByte(nextByte);
            }

            return count;
        }

        private int _Decrypt(byte[] buffer, int offset, int count)
        {
            // Clamps count to the bytes left before the captured length: with 10 left and 64
            // requested, 10 are read.
            if (_baseStreamLength - Position < count)
            {
                count = (int)(_baseStreamLength - Position);
            }

            for (int i = 0; i < count; ++i)
            {
                long position = Position;
                int codeByte = _baseStream.ReadByte();
                // If the stream ends mid-loop, the method returns the number of bytes already
                // decoded.
                if (-1 == codeByte)
                {
                    return i;
                }

                byte nextByte = (byte)codeByte;
                byte deXorByte = _XorByte(nextByte, position);
                // Reverses _Crypt by removing the XOR first, then subtracting with wrap, which
                // turns 215 at offset 5 back into 10.
                byte nextDecryptedByte = (byte)(deXorByte - 200 - position);
                buffer[offset + i] = nextDecryptedByte;
            }
        
            return count;
        }

        private byte _XorByte(byte sourceByte, long position)
        {
            // position % 4 picks the key byte, so offsets 0, 4 and 8 share key[0].
            byte xorKey = _xorKey[position % 4];
            byte nextByte = (byte)(sourceByte ^ xorKey);

            return nextByte;
        }
    }
}
