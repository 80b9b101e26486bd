/*
 * Enumerates the two transfer directions, Download and Upload.
 */
namespace PelteMex.Services.AzureBlobTransfer
    {
    internal enum TransferTypeEnum
        {
        Download,
        Upload
        }
    }
