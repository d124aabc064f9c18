/*
 * Wraps a metadata store facade so that every successful insert is also passed to a logging
 * callback. The two inserter properties return decorators that chain the log call after the
 * caller's onMetadataInserted callback. The provider, cleaner and updater are returned from the
 * inner facade unchanged. Each access to an inserter property creates a new decorator around
 * whatever the inner facade returns at that moment, so callers should not rely on getting the same
 * instance twice.
 */
using System;
using Enterprise.Backup.MetadataStore;

namespace QuarantineBackup.Adapters
{
    public sealed class MetadataStoreFacadeLoggingDecorator : IMetadataStoreFacade
    {
        private readonly IMetadataStoreFacade _metadataStoreFacade;
        private readonly Action<Metadata> _logMetadataInserted;

        public MetadataStoreFacadeLoggingDecorator(IMetadataStoreFacade metadataStoreFacade, Action<Metadata> logMetadataInserted)
        {
            _metadataStoreFacade = metadataStoreFacade;
            _logMetadataInserted = logMetadataInserted;
        }

        public IAsyncMetadataInserter AsyncMetadataInserter
        {
            get { return new AsyncMetadataInserterLoggingDecorator(_metadataStoreFacade.AsyncMetadataInserter, _logMetadataInserted); }
        }

        public IMetadataInserter SyncMetadataInserter
        {
            get { return new MetadataInserterLoggingDecorator(_metadataStoreFacade.SyncMetadataInserter, _logMetadataInserted); }
        }

        public IMetadataProvider MetadataProvider
        {
            get { return _metadataStoreFacade.MetadataProvider; }
        }

        public IMetadataCleaner MetadataCleaner
        {
            get { return _metadataStoreFacade.MetadataCleaner; }
        }

        public IMetadataUpdater MetadataUpdater
        {
            get { return _metadataStoreFacade.MetadataUpdater; }
        }

        /// <summary>
        /// Only the inserted callback is wrapped; the transaction scope factory, the completion and
        /// dropped callbacks, and the unique-constraint flag pass through untouched. As a result,
        /// dropped metadata is never logged.
        /// </summary>
        private sealed class AsyncMetadataInserterLoggingDecorator : IAsyncMetadataInserter
        {
            private readonly IAsyncMetadataInserter _asyncMetadataInserter;
            private readonly Action<Metadata> _logMetadataInserted;

            public AsyncMetadataInserterLoggingDecorator(IAsyncMetadataInserter asyncMetadataInserter, Action<Metadata> logMetadataInserted)
            {
                _asyncMetadataInserter = asyncMetadataInserter;
                _logMetadataInserted = logMetadataInserted;
            }

            public void InsertMetadata(Func<System.Transactions.TransactionScope> createTransactionScope, 
                Func<Metadata> createMetadataInTransactionScope,
                Action<Metadata> onMetadataInserted, Action onTransactionCompleted,
                Action onMetadataDropped, bool isUniqueConstraintViolationExpected = false)
            {
                _asyncMetadataInserter.InsertMetadata(
                    createTransactionScope, createMetadataInTransactionScope,
                    metadata =>
                    {
                        // The caller's callback runs first, so if it throws, the insert is not
                        // logged.
                        onMetadataInserted(metadata);
                        _logMetadataInserted(metadata);
                    }, 
                    onTransactionCompleted, 
                    onMetadataDropped,
                    isUniqueConstraintViolationExpected);
            }
        }

        private sealed class MetadataInserterLoggingDecorator : IMetadataInserter
        {
            private readonly IMetadataInserter _metadataInserter;
            private readonly Action<Metadata> _logMetadataInserted;

            public MetadataInserterLoggingDecorator(IMetadataInserter metadataInserter, Action<Metadata> logMetadataInserted)
            {
                _metadataInserter = metadataInserter;
                _logMetadataInserted = logMetadataInserted;
            }

            /// <summary>
            /// The inner inserter's result is returned unchanged. Logging happens only inside the
            /// callback, so an insert is logged only if the inner inserter actually invokes
            /// onMetadataInserted.
            /// </summary>
            public bool TryInsertMetadata(Func<Metadata> createMetadataInTransactionScope, Action<Metadata> onMetadataInserted, bool isUniqueConstraintViolationExpected)
            {
                return _metadataInserter.TryInsertMetadata(createMetadataInTransactionScope,
                    metadata =>
                    {
                        onMetadataInserted(metadata);
                        _logMetadataInserted(metadata);
                    }, 
                    isUniqueConstraintViolationExpected);
            }
        }
    }
}
