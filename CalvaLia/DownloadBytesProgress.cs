/*
 * Holds one download-progress reading: file name plus received and total byte counts, from which
 * the completion fraction and finished state are derived.
 */
namespace CalvaLia
{
    public class DownloadBytesProgress
    {
        public DownloadBytesProgress(string fileName, int bytesReceived, int totalBytes)
        {
            Filename = fileName;
            BytesReceived = bytesReceived;
            TotalBytes = totalBytes;
        }

        public int TotalBytes { get; private set; }

        public int BytesReceived { get; private set; }

        /// <summary>
        /// Fraction from 0 to 1, not a percentage: 512 of 1024 gives 0.5.
        /// </summary>
        public float PercentComplete => (float)BytesReceived / TotalBytes;

        public string Filename { get; private set; }

        public bool IsFinished => BytesReceived == TotalBytes;
    }
}
