using System;

namespace LiveNet.Silverlight
{
    /// <summary>
    /// A set of files, uploaded as one zip file, held by the LiveMedia service.
    /// </summary>
    public class MediaFileSet
    {
        internal readonly LiveMedia m_LiveMedia;
        private readonly string m_AccountId;
        private readonly string m_Name;
        private readonly bool m_IsApp;
        private readonly Uri m_FileSetUrl;
        private bool m_HasBeenDeleted;

        internal MediaFileSet(LiveMedia liveMedia, string accountId, string name, bool isApp)
        {
            m_LiveMedia = liveMedia;
            m_AccountId = accountId;
            m_Name = name;
            m_IsApp = isApp;
            // The set lies under the service root, where LiveMedia.AddFileSet puts it.
            m_FileSetUrl = new Uri(string.Format("https://silverlight.services.live.com/{0}/{1}", accountId, name));
        }

        /// <summary>
        /// The account the set belongs to.
        /// </summary>
        public string AccountId
        {
            get { return m_AccountId; }
        }

        /// <summary>
        /// The set's name.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// True when the set is an application (its zip holds a manifest).
        /// </summary>
        public bool IsApp
        {
            get { return m_IsApp; }
        }

        /// <summary>
        /// The set's url.
        /// </summary>
        public Uri FileSetUrl
        {
            get { return m_FileSetUrl; }
        }

        /// <summary>
        /// True once <see cref="Delete"/> has deleted the set.
        /// </summary>
        public bool HasBeenDeleted
        {
            get { return m_HasBeenDeleted; }
        }

        /// <summary>
        /// Gets the files of this set.
        /// </summary>
        public MediaFile[] GetFiles()
        {
            return m_LiveMedia.GetFiles(this);
        }

        /// <summary>
        /// Deletes this set from the service.
        /// </summary>
        /// <returns>True if the set was deleted.</returns>
        public bool Delete()
        {
            m_HasBeenDeleted = m_LiveMedia.DeleteFileSet(FileSetUrl);
            return m_HasBeenDeleted;
        }
    }
}
