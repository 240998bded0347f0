using System;

namespace LiveNet.Photos
{
    /// <summary>
    /// An album held by the photo service, as read back from it.
    /// </summary>
    public sealed class Album
    {
        internal readonly LivePhotos m_LivePhotos;
        private readonly string m_Name;
        private readonly string m_Path;
        private readonly DateTime m_CreationDate;
        private readonly DateTime m_LastModified;
        private readonly Uri m_AlbumUrl;

        internal Album(LivePhotos livePhotos, string name, string path, DateTime creationDate, DateTime lastModified, Uri albumUrl)
        {
            m_LivePhotos = livePhotos;
            m_Name = name;
            m_Path = path;
            m_CreationDate = creationDate;
            m_LastModified = lastModified;
            m_AlbumUrl = albumUrl;
        }

        /// <summary>
        /// The album's name.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// The album's path, as the service gives it.
        /// </summary>
        public string Path
        {
            get { return m_Path; }
        }

        /// <summary>
        /// When the album was created.
        /// </summary>
        public DateTime CreationDate
        {
            get { return m_CreationDate; }
        }

        /// <summary>
        /// When the album was last modified.
        /// </summary>
        public DateTime LastModified
        {
            get { return m_LastModified; }
        }

        /// <summary>
        /// The album's url.
        /// </summary>
        public Uri AlbumUrl
        {
            get { return m_AlbumUrl; }
        }
    }
}
