/*
 * Gives access to one user's photo albums and photos on a WebDAV store whose root URL is built
 * from the user id. Each public method checks that the URL lies under that root and then runs one
 * request helper: PROPFIND, GET, PUT, PROPPATCH, MKCOL or DELETE. Read methods pass a callback
 * that receives the response stream. That stream goes to ParsePropFindResponse, which calls back
 * once per prop node, and ParsePhoto or ParseAlbum turns each node into the result the outer
 * method captures. Adding a photo, changing a caption and creating an album each send a follow-up
 * PROPFIND, so the returned object holds the values the server stored. Each helper maps HTTP error
 * statuses to specific exceptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;
using LiveNet.Authentication;

namespace LiveNet.Photos
{
    /// <summary>
    /// RootPath, IsValidRootPathUrl, BuildRequest, CopyStream and AuthenticationDetails are
    /// inherited from the base class, which receives the authentication details and root URL in the
    /// constructor.
    /// </summary>
    public sealed class LivePhotos : LiveNetBase<DefaultRequestCreator, DefaultAuthenticationDetails>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LivePhotos"/> class.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="token">The token.</param>
        /// <param name="tokenType">The token type.</param>
        public LivePhotos(string userId, string token, AuthenticationToken tokenType)
            :base (new DefaultAuthenticationDetails(userId, token, tokenType),new Uri(string.Format("https://cumulus.services.live.com/{0}/SpacesPhotos", userId)))
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the user id.
        /// </summary>
        /// <value>The user id.</value>
        public string UserId
        {
            // Reads the id from the authentication details created in the constructor, so it
            // always matches the id used in the root URL.
            get { return this.AuthenticationDetails.UserId; }
        }

        #endregion
        
        #region Public Methods

        #region GetPhoto

        /// <summary>
        /// Gets a photo.
        /// </summary>
        /// <param name="imagePath">The album path and image name.</param>
        /// <returns></returns>
        public Photo GetPhoto(string imagePath)
        {
            // The relative path is joined to the root with a slash and is not escaped. For
            // example, "Holiday/a.jpg" becomes "{root}/Holiday/a.jpg".
            return GetPhoto(new Uri(string.Format("{0}/{1}", this.RootPath, imagePath)));
        }

        /// <summary>
        /// Gets a photo.
        /// </summary>
        /// <param name="photoUrl">Fully qualified URL of a photo. </param>
        /// <returns></returns>
        public Photo GetPhoto(Uri photoUrl)
        {
            // A URL outside this user's root is rejected here, before any request is sent.
            if (!IsValidRootPathUrl(photoUrl))
            {
                throw new ArgumentException(String.Format(LiveNetResources.InvalidRootUrlException, "photo"), "photoUrl");
            }
            // Stays null when the server answers with a success status other than 207, because
            // MakePropFindRequest then never calls the callback.
            Photo result = null;
            // With Depth 0 the server describes only the photo itself, and with allListed false no
            // node is skipped. If several prop nodes still arrived, the last one parsed would be
            // returned.
            MakePropFindRequest(photoUrl, false, delegate(Stream stream, bool allListed)
                {
                    ParsePropFindResponse(stream, allListed, delegate(XmlNode xmlnode, XmlNamespaceManager xmlnsm)
                        {
                            result = this.ParsePhoto(xmlnode, xmlnsm);
                        });
                });
            return result;
        }

        #endregion

        #region ListPhotos

        /// <summary>
        /// Gets a list of photos that are in an album.
        /// </summary>
        /// <param name="albumName">The name of the album.</param>
        /// <returns></returns>
        public Photo[] ListPhotos(string albumName)
        {
            // The album name is joined to the root the same way as an image path, without
            // escaping.
            return ListPhotos(new Uri(string.Format("{0}/{1}", this.RootPath, albumName)));
        }

        /// <summary>
        /// Gets a list of photos that are in an album.
        /// </summary>
        /// <param name="albumUrl">The fully qualified URL of an album. </param>
        /// <returns></returns>
        public Photo[] ListPhotos(Uri albumUrl)
        {
            if (!IsValidRootPathUrl(albumUrl))
            {
                throw new ArgumentException(String.Format(LiveNetResources.InvalidRootUrlException, "album"), "albumUrl");
            }
            List<Photo> result = new List<Photo>();
            // Depth 1 returns the album followed by its members. Because allListed is true,
            // ParsePropFindResponse drops the first prop node, which is the album. For example, an
            // album holding three photos yields four nodes and a three-element result.
            MakePropFindRequest(albumUrl, true, delegate(Stream stream, bool allListed)
                {
                    ParsePropFindResponse(stream, allListed, delegate(XmlNode xmlnode, XmlNamespaceManager xmlnsm)
                        {
                            result.Add(this.ParsePhoto(xmlnode, xmlnsm));
                        });
                });

            // Returns an empty array when the PROPFIND status is not 207.
            return result.ToArray();
        }

        #endregion

        #region GetImage

        /// <summary>
        /// Gets an image.
        /// </summary>
        /// <param name="imagePath">The album and image name.</param>
        /// <returns></returns>
        public Image GetImage(string imagePath)
        {
            return GetImage(new Uri(string.Format("{0}/{1}", this.RootPath, imagePath)));
        }

        /// <summary>
        /// Gets an image.
        /// </summary>
        /// <param name="imageUrl">The fully qualified URL of an image. </param>
        /// <returns></returns>
        public Image GetImage(Uri imageUrl)
        {
            if (!IsValidRootPathUrl(imageUrl))
            {
                throw new ArgumentException(String.Format(LiveNetResources.InvalidRootUrlException, "image"), "imageUrl");
            }
            // Stays null unless the GET answers with 200.
            Bitmap result = null;
            MakeGetRequest(imageUrl, delegate(Stream stream)
                {
                    // A Bitmap reads its stream for as long as it lives, so it is built on a
                    // copy of the bytes that stays open once the response stream is disposed.
                    MemoryStream copy = new MemoryStream();
                    CopyStream(stream, copy);
                    // The copy leaves the position at the end, so it is rewound for the Bitmap to
                    // read from the first byte.
                    copy.Position = 0;
                    result = new Bitmap(copy);
                });
            return result;
        }

        #endregion

        #region AddPhoto

        /// <summary>
        /// Adds a photo to an album.
        /// </summary>
        /// <param name="photoStream">The photo stream.</param>
        /// <param name="albumUrl">The album URL.</param>
        /// <param name="filename">The filename.</param>
        /// <returns></returns>
        public Photo AddPhoto(Stream photoStream, Uri albumUrl, string filename)
        {
            // The URL is checked before the stream and file name. An empty file name throws
            // ArgumentNullException, just as a null one does.
            if (!IsValidRootPathUrl(albumUrl))
            {
                throw new ArgumentException(String.Format(LiveNetResources.InvalidRootUrlException, "album"), "albumUrl");
            }
            if (photoStream == null)
            {
                throw new ArgumentNullException("photoStream");
            }
            if (String.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }

            // Trailing slashes are removed so that ".../Holiday/" and ".../Holiday" both give
            // ".../Holiday/a.jpg". The file name is not escaped.
            String albumUrlPath = albumUrl.ToString().TrimEnd(new char[] { '/' });
            Uri newPhotoUrl = new Uri(String.Format("{0}/{1}", albumUrlPath, filename));

            Photo result = null;
            // MakePutRequest picks the content type from this URL's extension and throws for an
            // unsupported extension before any data is sent. The callback runs only on 201 or 204,
            // and it re-reads the photo, so the result stays null for any other success status.
            MakePutRequest(newPhotoUrl, photoStream, delegate()
                {
                    result = this.GetPhoto(newPhotoUrl);
                });
            return result;
        }

        /// <summary>
        /// Adds a photo, with a caption, to an album.
        /// </summary>
        /// <param name="photoStream">The photo stream.</param>
        /// <param name="albumUrl">The album URL.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="caption">The photo caption.</param>
        /// <returns></returns>
        public Photo AddPhoto(Stream photoStream, Uri albumUrl, string filename, string caption)
        {
            // Uses two requests: the upload, then a PROPPATCH for the caption, which is sent only
            // if the upload returned a Photo.
            Photo result = AddPhoto(photoStream, albumUrl, filename);
            if (result != null)
            {
                // The current name is passed back unchanged, so only the caption changes.
                // UpdatePhoto returns null when the PROPPATCH status is not 207, so the result can
                // be null even though the upload succeeded.
                result = UpdatePhoto(result, caption, result.Name);
            }
            return result;
        }

        #endregion

        #region DeletePhoto

        /// <summary>
        /// Deletes a photo.
        /// </summary>
        /// <param name="photo">The photo.</param>
        /// <returns>True if successful; otherwise false.</returns>
        public bool DeletePhoto(Photo photo)
        {
            if (photo == null)
            {
                throw new ArgumentNullException("photo");
            }

            // Sends DELETE to the photo's own URL without the root-path check that the Uri
            // overload applies.
            return MakeDeleteRequest(photo.PhotoUrl);
        }

        /// <summary>
        /// Deletes a photo.
        /// </summary>
        /// <param name="photoUrl">The photo URL.</param>
        /// <returns>True if successful; otherwise false.</returns>
        public bool DeletePhoto(Uri photoUrl)
        {
            if (!IsValidRootPathUrl(photoUrl))
            {
                throw new ArgumentException(String.Format(LiveNetResources.InvalidRootUrlException, "photo"), "photoUrl");
            }

            // Returns true only on 204; any other success status gives false, and error statuses
            // throw.
            return MakeDeleteRequest(photoUrl);
        }

        #endregion

        #region UpdatePhoto

        /// <summary>
        /// Updates a photo with a new caption and name.
        /// </summary>
        /// <param name="photo">The photo</param>
        /// <param name="caption">The new caption</param>
        /// <param name="name">The new name</param>
        /// <returns></returns>
        internal Photo UpdatePhoto(Photo photo, string caption, string name)
        {
            // Both the display name and the caption are sent in one PROPPATCH. On 207 the photo is
            // read again so the returned object shows the stored values; any other success status
            // returns null.
            if (MakePropPatchRequest(photo.PhotoUrl, caption, name))
            {
                return this.GetPhoto(photo.PhotoUrl);
            }
            return null;
        }
        #endregion

        #region ParsePhoto

        /// <summary>
        /// Parses the photo.
        /// </summary>
        /// <param name="xmlnode">The XML node.</param>
        /// <param name="xmlnsm">The XML namespace manager.</param>
        /// <returns></returns>
        private Photo ParsePhoto(XmlNode xmlnode, XmlNamespaceManager xmlnsm)
        {
            if (xmlnode == null)
            {
                throw new ArgumentNullException("xmlnode");
            }
            if (xmlnsm == null)
            {
                throw new ArgumentNullException("xmlnsm");
            }

            // The D and c prefixes are registered in ParsePropFindResponse, and each path is
            // relative to the prop node. Every value is read from the element's LastChild text
            // node, so href, displayname and both dates must be present and have text.
            XmlNode href = xmlnode.SelectSingleNode("D:href", xmlnsm);
            XmlNode displayname = xmlnode.SelectSingleNode("D:displayname", xmlnsm);
            XmlNode creationDate = xmlnode.SelectSingleNode("D:creationdate", xmlnsm);
            XmlNode lastModified = xmlnode.SelectSingleNode("D:getlastmodified", xmlnsm);

            // The caption element must be present, but it may be empty; an empty caption becomes
            // an empty string below.
            XmlNode captionNode = xmlnode.SelectSingleNode("c:Caption", xmlnsm);

            // The album URL is derived by removing the last occurrence of the display name from
            // the href. For example, ".../Holiday/a.jpg" with name "a.jpg" gives ".../Holiday/".
            Uri hrefUri = new Uri(href.LastChild.Value);
            // The search is ordinal and finds the last occurrence. If the name does not appear in
            // the href, for example because the href holds it escaped and the display name does
            // not, the whole href is used as the album URL.
            int nameIndex = hrefUri.OriginalString.LastIndexOf(displayname.LastChild.Value, StringComparison.Ordinal);
            Uri appendUri = new Uri(nameIndex < 0 ? hrefUri.OriginalString : hrefUri.OriginalString.Remove(nameIndex, displayname.LastChild.Value.Length));


            // Both dates are parsed with the invariant culture, so the result does not depend on
            // the machine's locale; text that cannot be parsed throws FormatException.
            return new Photo(this,
                                displayname.LastChild.Value,
                                Convert.ToDateTime(creationDate.LastChild.Value, CultureInfo.InvariantCulture),
                                Convert.ToDateTime(lastModified.LastChild.Value, CultureInfo.InvariantCulture),
                                (captionNode.LastChild == null ? string.Empty : captionNode.LastChild.Value),
                                appendUri,
                                hrefUri);
        }
        #endregion

        #region GetAlbum

        /// <summary>
        /// Gets an album.
        /// </summary>
        /// <param name="albumUrl">The fully qualified URL of an album. </param>
        /// <returns></returns>
        public Album GetAlbum(Uri albumUrl)
        {
            // Depth 0 returns only the album's own properties, so the result is that album and not
            // its photos.
            if (!IsValidRootPathUrl(albumUrl))
            {
                throw new ArgumentException(String.Format(LiveNetResources.InvalidRootUrlException, "album"), "albumUrl");
            }
            Album result = null;
            MakePropFindRequest(albumUrl, false, delegate(Stream stream, bool allListed)
                {
                    ParsePropFindResponse(stream, allListed, delegate(XmlNode xmlnode, XmlNamespaceManager xmlnsm)
                        {
                            result = this.ParseAlbum(xmlnode, xmlnsm);
                        });
                });
            return result;
        }

        /// <summary>
        /// Gets an album.
        /// </summary>
        /// <param name="albumname">The album name.</param>
        /// <returns></returns>
        public Album GetAlbum(string albumname)
        {
            // Looks up the name by listing every album with one request and comparing names
            // exactly and case-sensitively. The first match wins, and the result is null if no
            // album matches.
            if (string.IsNullOrEmpty(albumname))
            {
                throw new ArgumentNullException("albumname");
            }
            Album result = null;

            foreach (Album a in ListAlbums())
            {
                if (a.Name == albumname)
                {
                    result = a;
                    break;
                }
            }
            return result;
        }

        #endregion

        #region ListAlbums

        /// <summary>
        /// List the albums
        /// </summary>
        /// <returns></returns>
        public Album[] ListAlbums()
        {
            List<Album> result = new List<Album>();
            // A Depth 1 PROPFIND on the root lists the root first, and that node is skipped. Every
            // remaining member directly under the root is parsed as an album.
            MakePropFindRequest(RootPath, true, delegate(Stream stream, bool allListed)
                {
                    ParsePropFindResponse(stream, allListed, delegate(XmlNode xmlnode, XmlNamespaceManager xmlnsm)
                        {
                            result.Add(this.ParseAlbum(xmlnode, xmlnsm));
                        });
                });
            return result.ToArray();
        }

        #endregion

        #region CreateAlbum

        /// <summary>
        /// Creates an album.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public Album CreateAlbum(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            Album result = null;

            // The name is appended to the root's original string without escaping.
            Uri url = new Uri(this.RootPath.OriginalString + "/" + name);

            // MKCOL counts as success only on 201. Any other success status throws
            // LiveNetException here, while error statuses throw inside MakeMkcolRequest. On
            // success a Depth 0 PROPFIND reads the new album back.
            if (MakeMkcolRequest(url))
            {
                MakePropFindRequest(url, false, delegate(Stream stream, bool allListed)
                    {
                        ParsePropFindResponse(stream, allListed, delegate(XmlNode xmlnode, XmlNamespaceManager xmlnsm)
                            {
                                result = this.ParseAlbum(xmlnode, xmlnsm);
                            });
                    });
            }
            else
            {
                throw new LiveNetException(String.Format(CultureInfo.InvariantCulture, LiveNetResources.CreateAlbumException, name));
            }
            return result;
        }
        #endregion

        #region DeleteAlbum
        /// <summary>
        /// Deletes an album.
        /// </summary>
        /// <param name="album">The album.</param>
        /// <returns></returns>
        public bool DeleteAlbum(Album album)
        {
            if (album == null)
            {
                throw new ArgumentNullException("album");
            }

            // Passes the album's href URL to the Uri overload, so the root-path check still
            // applies.
            return DeleteAlbum(album.AlbumUrl);
        }

        /// <summary>
        /// Deletes an album.
        /// </summary>
        /// <param name="albumName">The name of the album to delete.</param>
        /// <returns></returns>
        public bool DeleteAlbum(string albumName)
        {
            if (string.IsNullOrEmpty(albumName))
            {
                throw new ArgumentNullException("albumName");
            }

            Uri url = new Uri(String.Format("{0}/{1}", this.RootPath, albumName));
            return DeleteAlbum(url);
        }

        /// <summary>
        /// Deletes an album.
        /// </summary>
        /// <param name="albumUrl">The album URL.</param>
        /// <returns></returns>
        public bool DeleteAlbum(Uri albumUrl)
        {
            if (!IsValidRootPathUrl(albumUrl))
            {
                throw new ArgumentException(String.Format(LiveNetResources.InvalidRootUrlException, "album"), "albumUrl");
            }
            // Returns true only on 204.
            return MakeDeleteRequest(albumUrl);
        }
        #endregion

        #region ParseAlbum
        /// <summary>
        /// Parses like ParsePhoto but without a caption. The href is passed both as a string and as
        /// a Uri, and the same four elements must each have text.
        /// </summary>
        private Album ParseAlbum(XmlNode xmlnode, XmlNamespaceManager xmlnsm)
        {
            if (xmlnode == null)
            {
                throw new ArgumentNullException("xmlnode");
            }
            if (xmlnsm == null)
            {
                throw new ArgumentNullException("xmlnsm");
            }

            XmlNode href = xmlnode.SelectSingleNode("D:href", xmlnsm);
            XmlNode displayname = xmlnode.SelectSingleNode("D:displayname", xmlnsm);
            XmlNode creationDate = xmlnode.SelectSingleNode("D:creationdate", xmlnsm);
            XmlNode lastModified = xmlnode.SelectSingleNode("D:getlastmodified", xmlnsm);

            return new Album(this,
                                displayname.LastChild.Value,
                                href.LastChild.Value,
                                Convert.ToDateTime(creationDate.LastChild.Value, CultureInfo.InvariantCulture),
                                Convert.ToDateTime(lastModified.LastChild.Value, CultureInfo.InvariantCulture),
                                new Uri(href.LastChild.Value));
        }
        #endregion

        #endregion

        #region Private Methods
        /// <summary>
        /// Receives the response stream and the listAll flag, so the parser knows whether the first
        /// node is the requested collection itself.
        /// </summary>
        private delegate void PropFindResponseCompletedDelegate(Stream stream, bool allListed);

        /// <summary>
        /// Reads the whole stream into a string and loads it as XML. It then selects every prop
        /// element under each response's propstat and calls nodeFound once for each, in document
        /// order. When allListed is true the first node is skipped, because with Depth 1 it
        /// describes the requested collection rather than a member.
        /// </summary>
        private static void ParsePropFindResponse(Stream stream, bool allListed, PropNodeFoundDelegate nodeFound)
        {
            XmlDocument doc = new XmlDocument();
            XmlNameTable nameTable = new NameTable();
            XmlNamespaceManager xmlnsm = new XmlNamespaceManager(nameTable);

            // These prefixes must match the ones used in the XPath queries in ParsePhoto and
            // ParseAlbum.
            xmlnsm.AddNamespace("D", "DAV:");
            xmlnsm.AddNamespace("c", "http://storage.msn.com/DAV/");

            // Disposing the reader also closes the response stream; the caller's using block
            // disposes it again, which has no further effect.
            using (StreamReader sr = new StreamReader(stream))
            {
                doc.LoadXml(sr.ReadToEnd());
            }
            if (doc.HasChildNodes)
            {
                XmlNodeList xnl = doc.SelectNodes("/D:multistatus/D:response/D:propstat/D:prop", xmlnsm);
                bool first = true;
                foreach (XmlNode xmlnode in xnl)
                {
                    if (allListed && first)
                    {
                        first = false;
                        continue;
                    }

                    nodeFound(xmlnode, xmlnsm);
                }
            }
        }

        private delegate void PropNodeFoundDelegate(XmlNode node, XmlNamespaceManager xmlnsm);

        #region MakePropFindRequest
        /// <summary>
        /// Makes a propFind request.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="listAll">if set to <c>true</c> [list all].</param>
        /// <param name="response">The delegate <see cref="PropFindResponseCompletedDelegate"/> response.</param>
        private void MakePropFindRequest(Uri url, bool listAll, PropFindResponseCompletedDelegate response)
        {
            HttpWebRequest request = BuildRequest(url, "PROPFIND");
            // Under WebDAV, Depth "1" covers the resource and its direct members, while "0" covers
            // only the resource.
            request.Headers.Add("Depth", listAll ? "1" : "0");
            // HttpWebRequest throws WebException for error statuses, which is why the status
            // mapping sits in the catch block. Exceptions thrown inside the callback, such as
            // parse errors, are not WebExceptions and pass through unchanged.
            try
            {
                using (HttpWebResponse resp = (HttpWebResponse)request.GetResponse())
                {
                    // Only 207 runs the callback; other success statuses return without it, so
                    // callers keep their null or empty results.
                    if (resp.StatusCode == (HttpStatusCode)207) //:207 Multi-Status
                    {
                        using (Stream stream = resp.GetResponseStream())
                        {
                            response(stream, listAll);
                        }
                    }
                }
            }
            catch (WebException webex)
            {
                // A timeout or an unreachable host carries no response and gives the default
                // error. The error response is closed, which releases its connection.
                using (HttpWebResponse errorResponse = (HttpWebResponse)webex.Response)
                switch (errorResponse == null ? (HttpStatusCode)0 : errorResponse.StatusCode)
                {
                    // The 400, 401 and 404 cases do not attach the WebException as an inner
                    // exception, unlike the 500 and default cases.
                    case HttpStatusCode.BadRequest: //:400
                        throw new LiveNetRequestException(Photos.PropFindResponseExceptionResource.BadRequest);
                    case HttpStatusCode.Unauthorized: //:401
                        throw new System.Security.Authentication.AuthenticationException(Photos.PropFindResponseExceptionResource.Unauthorized);
                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException(Photos.PropFindResponseExceptionResource.NotFound);
                    case HttpStatusCode.InternalServerError: //:500
                        throw new LiveNetRequestException(Photos.PropFindResponseExceptionResource.InternalServerError, webex);
                    default:
                        throw new LiveNetRequestException(Photos.PropFindResponseExceptionResource.Default, webex);
                }
            }
        }
        #endregion

        #region MakeGetRequest
        private delegate void ResponseCompletedDelegate(Stream stream);
        private void MakeGetRequest(Uri url, ResponseCompletedDelegate response)
        {
            HttpWebRequest request = BuildRequest(url, "GET");
            try
            {
                using (HttpWebResponse resp = (HttpWebResponse)request.GetResponse())
                {
                    // Only 200 hands the stream to the callback.
                    if (resp.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream stream = resp.GetResponseStream())
                        {
                            response(stream);
                        }
                    }
                }
            }
            catch (WebException webex)
            {
                // A timeout or an unreachable host carries no response and gives the default
                // error. The error response is closed, which releases its connection.
                using (HttpWebResponse errorResponse = (HttpWebResponse)webex.Response)
                switch (errorResponse == null ? (HttpStatusCode)0 : errorResponse.StatusCode)
                {
                    case HttpStatusCode.NoContent: //:204
                        throw new LiveNetRequestException(Photos.GetResponseExceptionResource.NoContent, webex);
                    case HttpStatusCode.Unauthorized: //:401
                        throw new System.Security.Authentication.AuthenticationException(Photos.GetResponseExceptionResource.Unauthorized, webex);
                    case HttpStatusCode.Forbidden: //:403
                        // A 403 on GET is reported as DirectoryNotFoundException.
                        throw new DirectoryNotFoundException(Photos.GetResponseExceptionResource.Forbidden, webex);
                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException(Photos.GetResponseExceptionResource.NotFound, webex);
                    case HttpStatusCode.InternalServerError: //:500
                        throw new LiveNetRequestException(Photos.GetResponseExceptionResource.InternalServerError, webex);
                    default:
                        throw new LiveNetRequestException(Photos.GetResponseExceptionResource.Default, webex);
                }
            }
        }
        #endregion

        #region MakeMkcolRequest
        private bool MakeMkcolRequest(Uri url)
        {
            HttpWebRequest request = BuildRequest(url, "MKCOL");
            try
            {
                using (HttpWebResponse resp = (HttpWebResponse)request.GetResponse())
                {
                    // Returns true only on 201, which is the status WebDAV uses for a collection
                    // that was created.
                    if (resp.StatusCode == HttpStatusCode.Created) //:201
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (WebException webex)
            {
                // A timeout or an unreachable host carries no response and gives the default
                // error. The error response is closed, which releases its connection.
                using (HttpWebResponse errorResponse = (HttpWebResponse)webex.Response)
                switch (errorResponse == null ? (HttpStatusCode)0 : errorResponse.StatusCode)
                {
                    case HttpStatusCode.Unauthorized: //:401
                        throw new System.Security.Authentication.AuthenticationException(Photos.MkcolResponseExceptionResource.Unauthorized, webex);
                    case HttpStatusCode.Forbidden: //:403
                        throw new LiveNetRequestException(Photos.MkcolResponseExceptionResource.Forbidden, webex);
                    case HttpStatusCode.MethodNotAllowed: //:405
                        throw new LiveNetRequestException(Photos.MkcolResponseExceptionResource.MethodNotAllowed, webex);
                    case HttpStatusCode.Conflict: //:409
                        throw new LiveNetRequestException(Photos.MkcolResponseExceptionResource.Conflict, webex);
                    case HttpStatusCode.UnsupportedMediaType: //:415
                        throw new LiveNetRequestException(Photos.MkcolResponseExceptionResource.UnsupportedMediaType, webex);
                    case HttpStatusCode.InternalServerError: //:500 
                        throw new LiveNetRequestException(Photos.MkcolResponseExceptionResource.InternalServerError, webex);
                    case HttpStatusCode.ServiceUnavailable: //:503
                        throw new LiveNetRequestException(Photos.MkcolResponseExceptionResource.ServiceTemporarilyUnavailable, webex);
                    // 507 is written as a cast number, in the same way as 207 and 423.
                    case (HttpStatusCode)507: //:507 WebDAV specific
                        throw new LiveNetRequestException(Photos.MkcolResponseExceptionResource.InsufficientStorage, webex);
                    default:
                        throw new LiveNetRequestException(Photos.MkcolResponseExceptionResource.Default, webex);
                }
            }
        }
        #endregion

        #region MakeDeleteRequest
        private bool MakeDeleteRequest(Uri url)
        {
            HttpWebRequest request = BuildRequest(url, "DELETE");
            try
            {
                using (HttpWebResponse resp = (HttpWebResponse)request.GetResponse())
                {
                    if (resp.StatusCode == HttpStatusCode.NoContent) //:204
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (WebException webex)
            {
                // A timeout or an unreachable host carries no response and gives the default
                // error. The error response is closed, which releases its connection.
                using (HttpWebResponse errorResponse = (HttpWebResponse)webex.Response)
                switch (errorResponse == null ? (HttpStatusCode)0 : errorResponse.StatusCode)
                {
                    case HttpStatusCode.Unauthorized: //:401
                        throw new System.Security.Authentication.AuthenticationException(Photos.DeleteResponseExceptionResource.Unauthorized, webex);
                    case HttpStatusCode.NotFound: //:404
                        throw new LiveNetRequestException(Photos.DeleteResponseExceptionResource.NotFound, webex);
                    // 423 is the WebDAV Locked status.
                    case (HttpStatusCode)423:
                        throw new LiveNetRequestException(Photos.DeleteResponseExceptionResource.Locked, webex);
                    case HttpStatusCode.InternalServerError: //:500
                        throw new LiveNetRequestException(Photos.DeleteResponseExceptionResource.InternalServerError, webex);
                    default:
                        throw new LiveNetRequestException(Photos.DeleteResponseExceptionResource.Default, webex);
                }
            }
        }
        #endregion

        #region MakePutRequest
        private delegate void PutResponseCompletedDelegate();

        private void MakePutRequest(Uri url, Stream stream, PutResponseCompletedDelegate responseCompleted)
        {
            HttpWebRequest request = BuildRequest(url, "PUT");
            // Lowercasing lets ".JPG" match. The suffix test has no dot, so any name ending in the
            // letters "jpg", "tif" or "gif" matches.
            string urlStr = url.ToString().ToLower();
        
            // The content type has to be set before the request stream is opened, and an
            // unsupported extension throws before any bytes are sent.
            if (urlStr.EndsWith("jpg") || urlStr.EndsWith("jpeg"))
            {
                request.ContentType = "image/jpeg";
            }
            else if (urlStr.EndsWith("tiff") || urlStr.EndsWith("tif"))
            {
                request.ContentType = "image/tiff";
            }
            else if (urlStr.EndsWith("gif"))
            {
                request.ContentType = "image/gif";
            }
            else
            {
                throw new LiveNetRequestException("File type not supported");
            }

            // The body is written outside the try, so a WebException raised while uploading is not
            // mapped to the exceptions below.
            using (Stream s = request.GetRequestStream())
            {
                CopyStream(stream, s);
            }

            try
            {
                using (HttpWebResponse resp = (HttpWebResponse)request.GetResponse())
                {
                    // 201 is the status for a new resource and 204 for a replaced one; either runs
                    // the callback. Any other success status leaves AddPhoto returning null.
                    if (resp.StatusCode == HttpStatusCode.Created || resp.StatusCode == HttpStatusCode.NoContent)
                    {
                        responseCompleted();
                    }
                }
            }
            catch (WebException webex)
            {
                // A timeout or an unreachable host carries no response and gives the default
                // error. The error response is closed, which releases its connection.
                using (HttpWebResponse errorResponse = (HttpWebResponse)webex.Response)
                switch (errorResponse == null ? (HttpStatusCode)0 : errorResponse.StatusCode)
                {
                    case HttpStatusCode.Unauthorized: //:401
                        throw new System.Security.Authentication.AuthenticationException(Photos.PutResponseExceptionResource.Unauthorized, webex);
                    case HttpStatusCode.Forbidden: //:403
                        throw new System.Security.Authentication.AuthenticationException(Photos.PutResponseExceptionResource.Forbidden, webex);
                    case HttpStatusCode.MethodNotAllowed: //:405
                        throw new LiveNetRequestException(Photos.PutResponseExceptionResource.MethodNotAllowed, webex);
                    case HttpStatusCode.Conflict: //:409
                        // A 409 on PUT is reported as DirectoryNotFoundException.
                        throw new DirectoryNotFoundException(Photos.PutResponseExceptionResource.Conflict, webex);
                    case HttpStatusCode.PreconditionFailed: //:412
                        throw new LiveNetRequestException(Photos.PutResponseExceptionResource.PreconditionFailed, webex);
                    case HttpStatusCode.InternalServerError: //:500
                        throw new LiveNetRequestException(Photos.PutResponseExceptionResource.InternalServerError, webex);
                    case HttpStatusCode.ServiceUnavailable: //:503
                        throw new LiveNetRequestException(Photos.PutResponseExceptionResource.ServiceTemporarilyUnavailable, webex);
                    case (HttpStatusCode)507: //:507 WebDAV specific
                        throw new LiveNetRequestException(Photos.PutResponseExceptionResource.InsufficientStorage, webex);
                    default:
                        throw new LiveNetRequestException(Photos.PutResponseExceptionResource.Default, webex);
                }
            }
        }
        #endregion

        #region MakePropPatchRequest
        private bool MakePropPatchRequest(Uri url, string caption, string displayName)
        {
            // SecurityElement.Escape replaces XML special characters so that names containing them
            // keep the body well-formed. For example, "A & B" becomes "A &amp; B".
            string proppatchData = String.Format("<D:propertyupdate xmlns:D=\"DAV:\" xmlns:c=\"http://storage.msn.com/DAV/\"><D:set><D:prop><c:DisplayName>{0}</c:DisplayName><c:Caption>{1}</c:Caption></D:prop></D:set></D:propertyupdate>", SecurityElement.Escape(displayName), SecurityElement.Escape(caption));

            HttpWebRequest request = BuildRequest(url, "PROPPATCH");
            request.ContentType = "text/xml";
            // The length is the UTF-8 byte count, which matches what StreamWriter writes by
            // default. For example, "é" counts as 2 bytes, not 1. The length must be set before
            // the body is written.
            request.ContentLength = Encoding.UTF8.GetByteCount(proppatchData);

            // Disposing the writer flushes the body and closes the request stream, which must
            // happen before GetResponse is called.
            using (StreamWriter sw = new StreamWriter(request.GetRequestStream()))
            {
                sw.Write(proppatchData);
            }

            try
            {
                using (HttpWebResponse resp = (HttpWebResponse)request.GetResponse())
                {
                    // Only 207 counts as success, and UpdatePhoto re-reads the photo only in that
                    // case.
                    if (resp.StatusCode == (HttpStatusCode)207) //:207 Multi-Status
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (WebException webex)
            {
                // A timeout or an unreachable host carries no response and gives the default
                // error. The error response is closed, which releases its connection.
                using (HttpWebResponse errorResponse = (HttpWebResponse)webex.Response)
                switch (errorResponse == null ? (HttpStatusCode)0 : errorResponse.StatusCode)
                {
                    case HttpStatusCode.BadRequest: //:400
                        throw new LiveNetRequestException(Photos.PropPatchResponseExceptionResource.BadRequest, webex);
                    case HttpStatusCode.Unauthorized: //:401
                        throw new System.Security.Authentication.AuthenticationException(Photos.PropPatchResponseExceptionResource.Unauthorized, webex);
                    // A 403 on PROPPATCH is reported as an AuthenticationException, the same as a
                    // 401.
                    case HttpStatusCode.Forbidden: //:403
                        throw new System.Security.Authentication.AuthenticationException(Photos.PropPatchResponseExceptionResource.Forbidden, webex);
                    case HttpStatusCode.InternalServerError: //:500
                        throw new LiveNetRequestException(Photos.PropPatchResponseExceptionResource.InternalServerError, webex);
                    case HttpStatusCode.ServiceUnavailable: //:503
                        throw new LiveNetRequestException(Photos.PropPatchResponseExceptionResource.ServiceTemporarilyUnavailable, webex);
                    default:
                        throw new LiveNetRequestException(Photos.PropPatchResponseExceptionResource.Default, webex);
                }
            }
        }
        #endregion
        #endregion
    }
}
