/*
 * Exposes the stream held by a StoreMetadata as a standard System.IO.Stream by forwarding each
 * overridden member to _metadata.Stream. Disposing the adapter disposes the whole StoreMetadata,
 * so the adapter takes ownership of the metadata once constructed.
 */
using Enterprise.Backup;
using System.IO;

namespace QuarantineBackup.Adapters
{
    public class StoreMetadataToStreamAdapter : Stream
    {
        private readonly StoreMetadata _metadata;

        public StoreMetadataToStreamAdapter(StoreMetadata metadata)
        {
            // The argument is not checked here; a null metadata only fails at the first member
            // access.
            _metadata = metadata;
        }

        public override bool CanRead
        {
            get { return _metadata.Stream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return _metadata.Stream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return _metadata.Stream.CanWrite; }
        }

        public override long Length
        {
            get { return _metadata.Stream.Length; }
        }

        public override long Position
        {
            get { return _metadata.Stream.Position; }
            // No range check is done here; an invalid position is left for the inner stream to
            // reject.
            set { _metadata.Stream.Position = value; }
        }


        public override void Flush()
        {
            _metadata.Stream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _metadata.Stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            _metadata.Stream.SetLength(value);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _metadata.Stream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _metadata.Stream.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            // The metadata is managed, so it is released only on an explicit Dispose call and
            // never from the finalizer path.
            if (disposing)
                _metadata.Dispose();
            base.Dispose(disposing);
        }
    }
}
