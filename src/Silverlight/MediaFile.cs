using System;
using System.IO;

namespace LiveNet.Silverlight
{
    /// <summary>
    /// Represents a single file in a <see cref="MediaFileSet"/>
    /// </summary>
    public class MediaFile
    {
        private readonly string m_FileName;
        private readonly string m_MimeType;
        private readonly int m_ByteSize;
        private readonly MediaFileSet m_FileSet;
        private readonly Uri m_FileUrl;
        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFile"/> class.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="mimeType">Type of the MIME.</param>
        /// <param name="byteSize">Size of the byte.</param>
        internal MediaFile(string filename, string mimeType, int byteSize, MediaFileSet fileSet)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }
            if (string.IsNullOrEmpty(mimeType))
            {
                throw new ArgumentNullException("mimeType");
            }
            m_FileSet = fileSet;
            m_FileName = filename;

            m_MimeType = mimeType;

            m_ByteSize = byteSize;
          
            // The URL is built from the owning file set's account and name, so fileSet must not be
            // null. The set name and each folder level of the file name are escaped.
            m_FileUrl = new Uri(string.Format("https://silverlight.services.live.com/{0}/{1}/{2}", m_FileSet.AccountId, Uri.EscapeDataString(m_FileSet.Name), string.Join("/", Array.ConvertAll(FileName.Split('/'), Uri.EscapeDataString))));
        }

        #region Properties
        /// <summary>
        /// Gets the filename.
        /// </summary>
        /// <value>The filename.</value>
        public string FileName
        {
            get { return m_FileName; }
        }

        /// <summary>
        /// Gets the Mime type.
        /// </summary>
        /// <value>The type of the Mime.</value>
        public string MimeType
        {
            get { return m_MimeType; }
        }

        /// <summary>
        /// Gets the Size of the byte.
        /// </summary>
        /// <value>The size of the byte.</value>
        public int ByteSize
        {
            get { return m_ByteSize; }
        }

        /// <summary>
        /// Gets the File URL.
        /// </summary>
        /// <value>The file URL.</value>
        public Uri FileUrl
        {
            get { return m_FileUrl; }
        }
        #endregion

        /// <summary>
        /// Gets the stream associated with this media file.
        /// </summary>
        /// <returns></returns>
        public Stream GetFileStream()
        {
            // Once the owning set is deleted, no stream can be fetched. The exception message is
            // just the method name.
            if (m_FileSet.HasBeenDeleted)
            {
                throw new LiveNetException("GetFileStream");
            }

            // The download goes through the set's media client, with the stored MIME type passed
            // along.
            return m_FileSet.m_LiveMedia.GetFileStream(FileUrl, MimeType);
        }
    }
}
