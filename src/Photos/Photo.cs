using System;

namespace LiveNet.Photos
{
    /// <summary>
    /// A photo held by the photo service, as read back from it.
    /// </summary>
    public sealed class Photo
    {
        internal readonly LivePhotos m_LivePhotos;
        private readonly string m_Name;
        private readonly DateTime m_CreationDate;
        private readonly DateTime m_LastModified;
        private readonly string m_Caption;
        private readonly Uri m_AlbumUrl;
        private readonly Uri m_PhotoUrl;

        internal Photo(LivePhotos livePhotos, string name, DateTime creationDate, DateTime lastModified, string caption, Uri albumUrl, Uri photoUrl)
        {
            m_LivePhotos = livePhotos;
            m_Name = name;
            m_CreationDate = creationDate;
            m_LastModified = lastModified;
            m_Caption = caption;
            m_AlbumUrl = albumUrl;
            m_PhotoUrl = photoUrl;
        }

        /// <summary>
        /// The photo's file name.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// When the photo was created.
        /// </summary>
        public DateTime CreationDate
        {
            get { return m_CreationDate; }
        }

        /// <summary>
        /// When the photo was last modified.
        /// </summary>
        public DateTime LastModified
        {
            get { return m_LastModified; }
        }

        /// <summary>
        /// The photo's caption, empty when it has none.
        /// </summary>
        public string Caption
        {
            get { return m_Caption; }
        }

        /// <summary>
        /// The url of the album holding the photo.
        /// </summary>
        public Uri AlbumUrl
        {
            get { return m_AlbumUrl; }
        }

        /// <summary>
        /// The photo's own url.
        /// </summary>
        public Uri PhotoUrl
        {
            get { return m_PhotoUrl; }
        }
    }
}
