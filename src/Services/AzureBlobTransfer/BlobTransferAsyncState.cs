/*
 * Bundles a blob, the stream it is transferred through, a file name and a start time into one
 * record whose members are read-only after construction, except for a Cancelled flag that starts
 * false.
 */
using System;
using System.IO;
using Microsoft.WindowsAzure.Storage.Blob;
using PelteMex.AppManager;

namespace PelteMex.Services.AzureBlobTransfer
    {
    internal class BlobTransferAsyncState
        {
        public ICloudBlob Blob { get; }
        public Stream Stream { get; }
        public DateTime Started { get; }
        public string FileName { get; }
        /// <summary>
        /// Public field and the only member writable after construction; the constructor sets it
        /// false.
        /// </summary>
        public bool Cancelled;

        /// <summary>
        /// When no start time is given, Started is stamped with the local clock at construction.
        /// </summary>
        public BlobTransferAsyncState(ICloudBlob blob, Stream stream, string fileName) : this(blob, stream, fileName, DateTime.Now)
            {
            }

        public BlobTransferAsyncState(ICloudBlob blob, Stream stream, string fileName, DateTime started)
            {
            this.Blob = blob;
            this.Stream = stream;
            this.Started = started;
            this.FileName = fileName;
            Cancelled = false;
            }
        }
    }
