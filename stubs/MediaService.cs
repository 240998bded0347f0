// Stand-in: the media file-set service that LiveMedia and MediaFile talk to, kept in memory,
// written from what they send and parse. A file set is the unpacked content of one zip file.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace LiveNet.Stubs
{
    /// <summary>
    /// Serves one account's file sets under https://silverlight.services.live.com/{accountId}.
    /// </summary>
    public sealed class MediaService : StubServer
    {
        /// <summary>
        /// The public prefix of the service, for <see cref="Redirect.Register"/>.
        /// </summary>
        public const string PublicPrefix = "https://silverlight.services.live.com/";

        private readonly string m_AccountId;
        private readonly string m_Credentials;
        // Set name to its files, each file name (its path in the zip) to its bytes.
        private readonly SortedDictionary<string, SortedDictionary<string, byte[]>> m_FileSets =
            new SortedDictionary<string, SortedDictionary<string, byte[]>>(StringComparer.Ordinal);

        /// <summary>
        /// Starts the service for the account; only requests with its id and key as HTTP Basic
        /// credentials are served.
        /// </summary>
        public MediaService(string accountId, string accountKey)
        {
            m_AccountId = accountId;
            m_Credentials = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(accountId + ":" + accountKey));
        }

        protected override void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            if (request.Headers["Authorization"] != m_Credentials)
            {
                response.AddHeader("WWW-Authenticate", "Basic realm=\"LiveMedia\"");
                Reply(response, 401, null, null);
                return;
            }

            // {accountId}[/{set}[/{file path}]]
            string[] path = Segments(request);
            if (path.Length == 0 || path[0] != m_AccountId)
            {
                Reply(response, 404, null, null);
                return;
            }
            string setName = path.Length > 1 ? path[1] : null;
            string fileName = path.Length > 2 ? string.Join("/", path, 2, path.Length - 2) : null;
            SortedDictionary<string, byte[]> files = null;
            if (setName != null)
            {
                m_FileSets.TryGetValue(setName, out files);
            }

            switch (request.HttpMethod)
            {
                case "GET":
                    if (setName == null)
                    {
                        XElement sets = new XElement("fileSets");
                        foreach (KeyValuePair<string, SortedDictionary<string, byte[]>> set in m_FileSets)
                        {
                            sets.Add(new XElement("fileSet",
                                new XAttribute("name", set.Key),
                                new XAttribute("isApp", set.Value.ContainsKey("manifest.xml"))));
                        }
                        ReplyXml(response, 200, sets);
                        return;
                    }
                    byte[] bytes = null;
                    if (files == null || (fileName != null && !files.TryGetValue(fileName, out bytes)))
                    {
                        Reply(response, 404, null, null);
                        return;
                    }
                    if (fileName != null)
                    {
                        Reply(response, 200, MimeMapping.GetMimeMapping(fileName), bytes);
                        return;
                    }
                    XElement list = new XElement("fileSets");
                    foreach (KeyValuePair<string, byte[]> file in files)
                    {
                        list.Add(new XElement("file",
                            new XAttribute("name", file.Key),
                            new XAttribute("mimeType", MimeMapping.GetMimeMapping(file.Key)),
                            new XAttribute("size", file.Value.Length)));
                    }
                    ReplyXml(response, 200, list);
                    return;

                case "PUT":
                    if (setName == null || fileName != null)
                    {
                        Reply(response, 405, null, null);
                        return;
                    }
                    MemoryStream body = new MemoryStream();
                    request.InputStream.CopyTo(body);
                    SortedDictionary<string, byte[]> unpacked = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
                    try
                    {
                        using (ZipArchive zip = new ZipArchive(body, ZipArchiveMode.Read))
                        {
                            foreach (ZipArchiveEntry entry in zip.Entries)
                            {
                                // Folder entries have no name of their own.
                                if (entry.Name.Length == 0)
                                {
                                    continue;
                                }
                                MemoryStream content = new MemoryStream();
                                using (Stream stream = entry.Open())
                                {
                                    stream.CopyTo(content);
                                }
                                unpacked[entry.FullName] = content.ToArray();
                            }
                        }
                    }
                    catch (InvalidDataException)
                    {
                        Reply(response, 400, null, null);
                        return;
                    }
                    m_FileSets[setName] = unpacked;
                    Reply(response, 201, null, null);
                    return;

                case "DELETE":
                    if (files == null || fileName != null)
                    {
                        Reply(response, 404, null, null);
                        return;
                    }
                    m_FileSets.Remove(setName);
                    Reply(response, 204, null, null);
                    return;

                default:
                    Reply(response, 405, null, null);
                    return;
            }
        }
    }
}
