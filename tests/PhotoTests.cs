/*
 * Exercises LivePhotos through the shared photo service: creating, listing, fetching and deleting
 * albums, adding, listing, fetching, reading and deleting photos, and the exception types and
 * resource messages expected when a request is refused, finds nothing, conflicts, cannot reach the
 * service or targets a URL outside the user's root. Jpeg makes a blank bitmap of a given size as
 * an in-memory JPEG, and AddPhoto uploads a 4 by 3 one into an album below Root. A photo can only
 * go into an album that exists, so tests create their album first and use album names no other
 * test uses. Message reads expected texts from the library's Photos resources, so expectations
 * follow those resources rather than literal strings.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using System.Threading;

using LiveNet.Authentication;
using LiveNet.Photos;
using LiveNet.Stubs;
using Xunit;

namespace LiveNet.Tests
{
    public class PhotoTests
    {
        /// <summary>
        /// Albums are expected at Root/album and photos at Root/album/name.
        /// </summary>
        private const string Root = "https://cumulus.services.live.com/" + Services.UserId + "/SpacesPhotos";
        private readonly LivePhotos m_Photos = Services.Photos();

        /// <summary>
        /// The "Photos." prefix makes ("PropFindResponseExceptionResource", "NotFound") read the
        /// NotFound entry of the LiveNet.Photos.PropFindResponseExceptionResource resource.
        /// </summary>
        private static string Message(string resource, string name)
        {
            return SharedTests.Message("Photos." + resource, name);
        }

        private static MemoryStream Jpeg(int width, int height)
        {
            MemoryStream stream = new MemoryStream();
            // A new Bitmap is blank, so the upload's content carries only its size, which
            // GetImageGivesTheStoredBitmap checks.
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                bitmap.Save(stream, ImageFormat.Jpeg);
            }
            // Rewound so the upload reads the JPEG from its first byte.
            stream.Position = 0;
            return stream;
        }

        private Photo AddPhoto(string album, string name)
        {
            // The album URL has no trailing slash here, while AddPhotoWithAndWithoutCaption passes
            // one; both forms are expected to work.
            return m_Photos.AddPhoto(Jpeg(4, 3), new Uri(Root + "/" + album), name);
        }

        [Fact]
        public void CreatedAlbumsAreListed()
        {
            Album created = m_Photos.CreateAlbum("Listed");
            Assert.Equal("Listed", created.Name);
            Assert.Equal(new Uri(Root + "/Listed"), created.AlbumUrl);
            Assert.Contains("Listed", m_Photos.ListAlbums().Select(a => a.Name));
        }

        [Fact]
        public void GetAlbumByNameAndByUrl()
        {
            m_Photos.CreateAlbum("Fetched");
            // Path is a string equal to the album URL's text, while AlbumUrl is the same location
            // as a Uri.
            Assert.Equal(Root + "/Fetched", m_Photos.GetAlbum("Fetched").Path);
            Assert.Equal("Fetched", m_Photos.GetAlbum(new Uri(Root + "/Fetched")).Name);
            Assert.Null(m_Photos.GetAlbum("Never created"));
        }

        [Fact]
        public void DeleteAlbumByAlbumNameAndUrl()
        {
            // Each of the three DeleteAlbum overloads, taking an Album, a name and a URL, is
            // expected to return true.
            Assert.True(m_Photos.DeleteAlbum(m_Photos.CreateAlbum("Gone1")));
            m_Photos.CreateAlbum("Gone2");
            Assert.True(m_Photos.DeleteAlbum("Gone2"));
            Assert.True(m_Photos.DeleteAlbum(m_Photos.CreateAlbum("Gone3").AlbumUrl));
            Assert.DoesNotContain(m_Photos.ListAlbums(), a => a.Name.StartsWith("Gone"));
        }

        [Fact]
        public void AddPhotoWithAndWithoutCaption()
        {
            m_Photos.CreateAlbum("Added");
            Photo plain = AddPhoto("Added", "plain.jpg");
            Assert.Equal("plain.jpg", plain.Name);
            // With no caption given the caption reads back as an empty string, not null.
            Assert.Equal(string.Empty, plain.Caption);
            Assert.Equal(new Uri(Root + "/Added/plain.jpg"), plain.PhotoUrl);
            // A photo's AlbumUrl ends with a slash, unlike an Album's AlbumUrl checked in
            // CreatedAlbumsAreListed.
            Assert.Equal(new Uri(Root + "/Added/"), plain.AlbumUrl);
            // Adding it again replaces it, and it is read back as well.
            Assert.Equal("plain.jpg", AddPhoto("Added", "plain.jpg").Name);

            // The bytes are JPEG but the name ends in .gif; the caption's ampersand and angle
            // brackets are special in markup and must come back unchanged.
            Photo captioned = m_Photos.AddPhoto(Jpeg(2, 2), new Uri(Root + "/Added/"), "captioned.gif", "Sea & <sky>");
            Assert.Equal("captioned.gif", captioned.Name);
            Assert.Equal("Sea & <sky>", captioned.Caption);
        }

        [Fact]
        public void GetPhotoByPathAndByUrl()
        {
            m_Photos.CreateAlbum("Got");
            Photo added = AddPhoto("Got", "a.jpeg");
            // GetPhoto takes a path relative to Root, "album/name", or a full URL.
            Assert.Equal(added.PhotoUrl, m_Photos.GetPhoto("Got/a.jpeg").PhotoUrl);
            Assert.Equal("a.jpeg", m_Photos.GetPhoto(added.PhotoUrl).Name);
        }

        [Fact]
        public void ListPhotosByNameAndByUrl()
        {
            m_Photos.CreateAlbum("Many");
            AddPhoto("Many", "1.jpg");
            AddPhoto("Many", "2.tif");
            // .tif is accepted beside .jpg, and photos are expected in the order they were added.
            Assert.Equal(new[] { "1.jpg", "2.tif" }, m_Photos.ListPhotos("Many").Select(p => p.Name));
            Assert.Equal(2, m_Photos.ListPhotos(new Uri(Root + "/Many")).Length);
            m_Photos.CreateAlbum("Empty");
            // An empty album gives an empty array, not null.
            Assert.Empty(m_Photos.ListPhotos("Empty"));
        }

        [Fact]
        public void GetImageGivesTheStoredBitmap()
        {
            m_Photos.CreateAlbum("Images");
            Photo added = AddPhoto("Images", "wide.jpg");
            using (Image image = m_Photos.GetImage("Images/wide.jpg"))
            {
                // The stored image keeps the 4 by 3 size passed to Jpeg.
                Assert.Equal(new Size(4, 3), image.Size);
            }
            Assert.Equal(4, m_Photos.GetImage(added.PhotoUrl).Width);
        }

        [Fact]
        public void DatesAreReadWhateverTheCurrentCulture()
        {
            m_Photos.CreateAlbum("Dated");
            AddPhoto("Dated", "d.jpg");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // th-TH uses the Thai Buddhist calendar by default, so date reading that went by the
            // current culture could fail or misread the years.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                Assert.Equal("Dated", m_Photos.GetAlbum("Dated").Name);
                Assert.Equal("d.jpg", m_Photos.ListPhotos("Dated").Single().Name);
            }
            finally
            {
                // Restored in finally so later tests on this thread do not run under the Thai
                // culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DeletePhotoByPhotoAndByUrl()
        {
            m_Photos.CreateAlbum("Deleted");
            Assert.True(m_Photos.DeletePhoto(AddPhoto("Deleted", "x.jpg")));
            Assert.True(m_Photos.DeletePhoto(AddPhoto("Deleted", "y.jpg").PhotoUrl));
            Assert.Empty(m_Photos.ListPhotos("Deleted"));
        }

        [Fact]
        public void WrongTokenIsRefused()
        {
            LivePhotos intruder = Services.Photos("wrong");
            // The resource is chosen by the request's method (PROPFIND when listing, MKCOL when
            // creating) and the entry by the status, here Unauthorized; both map to
            // AuthenticationException.
            Assert.Equal(Message("PropFindResponseExceptionResource", "Unauthorized"),
                Assert.Throws<AuthenticationException>(() => intruder.ListAlbums()).Message);
            Assert.Equal(Message("MkcolResponseExceptionResource", "Unauthorized"),
                Assert.Throws<AuthenticationException>(() => intruder.CreateAlbum("Intruded")).Message);
        }

        [Fact]
        public void MissingThingsGiveTheirExceptions()
        {
            // Missing paths map per method: PROPFIND or GET NotFound to FileNotFoundException, PUT
            // into a missing album gives Conflict and DirectoryNotFoundException, DELETE NotFound
            // gives LiveNetRequestException.
            Assert.Equal(Message("PropFindResponseExceptionResource", "NotFound"),
                Assert.Throws<FileNotFoundException>(() => m_Photos.GetPhoto("Nowhere/none.jpg")).Message);
            Assert.Equal(Message("GetResponseExceptionResource", "NotFound"),
                Assert.Throws<FileNotFoundException>(() => m_Photos.GetImage("Nowhere/none.jpg")).Message);
            Assert.Equal(Message("PutResponseExceptionResource", "Conflict"),
                Assert.Throws<DirectoryNotFoundException>(() => m_Photos.AddPhoto(Jpeg(1, 1), new Uri(Root + "/Nowhere"), "a.jpg")).Message);
            Assert.Equal(Message("DeleteResponseExceptionResource", "NotFound"),
                Assert.Throws<LiveNetRequestException>(() => m_Photos.DeleteAlbum("Nowhere")).Message);
        }

        [Fact]
        public void UnreachableServiceGivesTheDefaultErrors()
        {
            Uri closed;
            // A service is started only to learn a free address and then disposed, so nothing
            // answers there any more.
            using (PhotoService service = new PhotoService("unreachable", Services.Token))
            {
                closed = service.Address;
            }
            // The public prefix for user "unreachable" is pointed at that closed address, so
            // requests get no response and each method is expected to give its "Default" message.
            Redirect.Register(PhotoService.PublicPrefix + "unreachable/", closed);
            // The client is built directly because Services.Photos always uses the fixed user id.
            LivePhotos photos = new LivePhotos("unreachable", Services.Token, AuthenticationToken.DomainAuthenticationToken);
            Assert.Equal(Message("PropFindResponseExceptionResource", "Default"),
                Assert.Throws<LiveNetRequestException>(() => photos.ListAlbums()).Message);
            Assert.Equal(Message("GetResponseExceptionResource", "Default"),
                Assert.Throws<LiveNetRequestException>(() => photos.GetImage("a/b.jpg")).Message);
            Assert.Equal(Message("MkcolResponseExceptionResource", "Default"),
                Assert.Throws<LiveNetRequestException>(() => photos.CreateAlbum("a")).Message);
            Assert.Equal(Message("DeleteResponseExceptionResource", "Default"),
                Assert.Throws<LiveNetRequestException>(() => photos.DeleteAlbum("a")).Message);
        }

        [Fact]
        public void CreatingAnExistingAlbumFails()
        {
            m_Photos.CreateAlbum("Twice");
            // A second MKCOL on an album that exists is answered MethodNotAllowed, reported as
            // LiveNetRequestException.
            Assert.Equal(Message("MkcolResponseExceptionResource", "MethodNotAllowed"),
                Assert.Throws<LiveNetRequestException>(() => m_Photos.CreateAlbum("Twice")).Message);
        }

        [Fact]
        public void UnsupportedFileTypeIsRefusedBeforeSending()
        {
            // The album does not exist, so a sent request would give DirectoryNotFoundException.
            Assert.Equal("File type not supported",
                Assert.Throws<LiveNetRequestException>(() => m_Photos.AddPhoto(Jpeg(1, 1), new Uri(Root + "/Nowhere"), "a.png")).Message);
        }

        [Fact]
        public void UrlsOutsideTheRootAreRefused()
        {
            // Same host, but the path belongs to another user's root, so it lies outside this
            // client's Root.
            Uri outside = new Uri("https://cumulus.services.live.com/someone-else/SpacesPhotos/a/b.jpg");
            // StartsWith allows for text added after the formatted message; the resource's
            // placeholder is filled with "photo".
            Assert.StartsWith(string.Format(SharedTests.Message("LiveNetResources", "InvalidRootUrlException"), "photo"),
                Assert.Throws<ArgumentException>(() => m_Photos.GetPhoto(outside)).Message);
            Assert.Throws<ArgumentException>(() => m_Photos.GetImage(outside));
            Assert.Throws<ArgumentException>(() => m_Photos.ListPhotos(outside));
            Assert.Throws<ArgumentException>(() => m_Photos.DeletePhoto(outside));
        }
    }
}
