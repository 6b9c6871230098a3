/*
 * Exception type that SongDatabase.LoadFile throws, wrapping a CryptographicException raised while
 * reading and decoding the database file.
 */
using System;
using System.Runtime.Serialization;

namespace nsSongData
{
    [Serializable]
    public class NotExpectedFileException : Exception
    {
        public NotExpectedFileException() { }
        public NotExpectedFileException(string message) : base(message) { }
        public NotExpectedFileException(string message, Exception inner) : base(message, inner) { }
        protected NotExpectedFileException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }
}
