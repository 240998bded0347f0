// Stand-in: the photo service that LivePhotos talks to, a WebDAV subset kept in memory, written
// from what LivePhotos sends and parses. Albums hold photos; nothing deeper.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Linq;

namespace LiveNet.Stubs
{
    /// <summary>
    /// Serves one user's albums and photos under https://cumulus.services.live.com/{userId}/SpacesPhotos.
    /// </summary>
    public sealed class PhotoService : StubServer
    {
        /// <summary>
        /// The public prefix of the service, for <see cref="Redirect.Register"/>.
        /// </summary>
        public const string PublicPrefix = "https://cumulus.services.live.com/";

        private static readonly XNamespace Dav = "DAV:";
        private static readonly XNamespace Storage = "http://storage.msn.com/DAV/";

        private readonly string m_UserId;
        private readonly string m_Token;
        private readonly Entry m_Root = new Entry("SpacesPhotos");

        /// <summary>
        /// Starts the service for the user; only requests signed with the token are served.
        /// </summary>
        public PhotoService(string userId, string token)
        {
            m_UserId = userId;
            m_Token = token;
        }

        private sealed class Entry
        {
            public readonly string Name;
            public readonly DateTime Created = DateTime.UtcNow;
            public DateTime Modified = DateTime.UtcNow;
            public string DisplayName;
            // Set on photos only; albums and the root have children instead.
            public string Caption;
            public byte[] Bytes;
            public string ContentType;
            public readonly SortedDictionary<string, Entry> Children = new SortedDictionary<string, Entry>(StringComparer.Ordinal);

            public Entry(string name)
            {
                Name = name;
                DisplayName = name;
            }
        }

        protected override void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string auth = request.Headers["Authorization"];
            if (auth != "DomainAuthToken at=\"" + m_Token + "\"" && auth != "WLID1.0 t=\"" + m_Token + "\"")
            {
                Reply(response, 401, null, null);
                return;
            }

            // {userId}/SpacesPhotos[/album[/photo]]
            string[] path = Segments(request);
            if (path.Length < 2 || path.Length > 4 || path[0] != m_UserId || path[1] != m_Root.Name)
            {
                Reply(response, 404, null, null);
                return;
            }

            Entry parent = m_Root;
            for (int i = 2; parent != null && i < path.Length - 1; i++)
            {
                parent.Children.TryGetValue(path[i], out parent);
            }
            string name = path[path.Length - 1];
            Entry entry = null;
            if (path.Length == 2)
            {
                entry = m_Root;
            }
            else if (parent != null)
            {
                parent.Children.TryGetValue(name, out entry);
            }
            string href = PublicPrefix + m_UserId + "/" + m_Root.Name;
            for (int i = 2; i < path.Length; i++)
            {
                href += "/" + Uri.EscapeDataString(path[i]);
            }

            switch (request.HttpMethod)
            {
                case "PROPFIND":
                    if (entry == null)
                    {
                        Reply(response, 404, null, null);
                        return;
                    }
                    XElement status = new XElement(Dav + "multistatus",
                        new XAttribute(XNamespace.Xmlns + "D", Dav.NamespaceName),
                        new XAttribute(XNamespace.Xmlns + "c", Storage.NamespaceName),
                        Describe(entry, href));
                    if (request.Headers["Depth"] == "1")
                    {
                        foreach (Entry child in entry.Children.Values)
                        {
                            status.Add(Describe(child, href + "/" + Uri.EscapeDataString(child.Name)));
                        }
                    }
                    ReplyXml(response, 207, status);
                    return;

                case "GET":
                    if (entry == null || entry.Bytes == null)
                    {
                        Reply(response, 404, null, null);
                        return;
                    }
                    Reply(response, 200, entry.ContentType, entry.Bytes);
                    return;

                case "PUT":
                    // A photo goes into an existing album only.
                    if (path.Length != 4 || parent == null)
                    {
                        Reply(response, 409, null, null);
                        return;
                    }
                    bool created = entry == null;
                    if (created)
                    {
                        entry = new Entry(name);
                        entry.Caption = string.Empty;
                        parent.Children.Add(name, entry);
                    }
                    MemoryStream body = new MemoryStream();
                    request.InputStream.CopyTo(body);
                    entry.Bytes = body.ToArray();
                    entry.ContentType = request.ContentType;
                    entry.Modified = DateTime.UtcNow;
                    Reply(response, created ? 201 : 204, null, null);
                    return;

                case "MKCOL":
                    if (path.Length != 3)
                    {
                        Reply(response, 409, null, null);
                        return;
                    }
                    if (entry != null)
                    {
                        Reply(response, 405, null, null);
                        return;
                    }
                    m_Root.Children.Add(name, new Entry(name));
                    Reply(response, 201, null, null);
                    return;

                case "DELETE":
                    if (entry == null || entry == m_Root)
                    {
                        Reply(response, 404, null, null);
                        return;
                    }
                    parent.Children.Remove(name);
                    Reply(response, 204, null, null);
                    return;

                case "PROPPATCH":
                    if (entry == null)
                    {
                        Reply(response, 404, null, null);
                        return;
                    }
                    XElement update = XElement.Load(request.InputStream);
                    foreach (XElement prop in update.Descendants(Dav + "prop"))
                    {
                        XElement displayName = prop.Element(Storage + "DisplayName");
                        if (displayName != null)
                        {
                            entry.DisplayName = displayName.Value;
                        }
                        XElement caption = prop.Element(Storage + "Caption");
                        if (caption != null)
                        {
                            entry.Caption = caption.Value;
                        }
                    }
                    entry.Modified = DateTime.UtcNow;
                    ReplyXml(response, 207, new XElement(Dav + "multistatus",
                        new XAttribute(XNamespace.Xmlns + "D", Dav.NamespaceName),
                        new XElement(Dav + "response",
                            new XElement(Dav + "href", href),
                            new XElement(Dav + "status", "HTTP/1.1 200 OK"))));
                    return;

                default:
                    Reply(response, 405, null, null);
                    return;
            }
        }

        /// <summary>
        /// One response of a multistatus body. The href stands inside the prop, where LivePhotos
        /// reads it; a photo always carries its caption, empty or not.
        /// </summary>
        private static XElement Describe(Entry entry, string href)
        {
            return new XElement(Dav + "response",
                new XElement(Dav + "propstat",
                    new XElement(Dav + "prop",
                        new XElement(Dav + "href", href),
                        new XElement(Dav + "displayname", entry.DisplayName),
                        new XElement(Dav + "creationdate", entry.Created.ToString("yyyy-MM-ddTHH:mm:ssZ")),
                        new XElement(Dav + "getlastmodified", entry.Modified.ToString("R")),
                        entry.Caption == null ? null : new XElement(Storage + "Caption", entry.Caption)),
                    new XElement(Dav + "status", "HTTP/1.1 200 OK")));
        }
    }
}
