/*
 * Exercises LiveMedia's file-set operations through the shared service from Services: adding
 * zipped sets from a stream or a path, listing them, fetching and deleting them by name, URL or
 * set, and listing and reading a set's files. Zip builds an in-memory archive from alternating
 * name and text arguments, and ZipFile writes the same bytes to a fresh temporary path, so both
 * AddFileSet overloads get identical input. xUnit builds a new class instance per test, but every
 * instance talks to the one service, so each test uses set names that no other test uses.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

using LiveNet.Silverlight;
using Xunit;

namespace LiveNet.Tests
{
    public class MediaTests
    {
        /// <summary>
        /// Expected prefix of every set URL: a set named "Fetched" lives at Root + "/Fetched", and
        /// its files lie below that.
        /// </summary>
        private const string Root = "https://silverlight.services.live.com/" + Services.AccountId;
        /// <summary>
        /// Built with the correct key; WrongKeyIsRefused makes its own client with a bad key
        /// instead.
        /// </summary>
        private readonly LiveMedia m_Media = Services.Media();

        /// <summary>
        /// A zip holding each (name, text) pair as a file.
        /// </summary>
        private static MemoryStream Zip(params string[] namesAndTexts)
        {
            // Arguments must come in pairs; an odd count reaches namesAndTexts[i + 1] past the end
            // of the array.
            MemoryStream stream = new MemoryStream();
            // The true argument leaves the stream open, so disposing the archive writes the zip's
            // directory without closing the stream that is returned.
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                for (int i = 0; i < namesAndTexts.Length; i += 2)
                {
                    // StreamWriter writes UTF-8 without a byte order mark, so an entry's size
                    // equals the byte length of its text, as GetFilesListsNamesTypesAndSizes
                    // relies on.
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(namesAndTexts[i]).Open()))
                    {
                        writer.Write(namesAndTexts[i + 1]);
                    }
                }
            }
            // Rewound so a reader of the returned stream starts at the first byte of the archive.
            stream.Position = 0;
            return stream;
        }

        private static string ZipFile(params string[] namesAndTexts)
        {
            // A new Guid per call keeps files from different tests from overwriting one another.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            // ToArray copies the whole buffer whatever the stream's position is.
            File.WriteAllBytes(path, Zip(namesAndTexts).ToArray());
            return path;
        }

        [Fact]
        public void AddedFileSetsAreListed()
        {
            m_Media.AddFileSet(Zip("manifest.xml", "<app/>"), "ListedApp");
            m_Media.AddFileSet(Zip("a.txt", "a"), "ListedMedia");
            MediaFileSet[] sets = m_Media.ListFileSets();
            // Single also checks that each name is listed exactly once; the set holding
            // manifest.xml is expected to count as an app.
            Assert.True(sets.Single(s => s.Name == "ListedApp").IsApp);
            Assert.False(sets.Single(s => s.Name == "ListedMedia").IsApp);
        }

        [Fact]
        public void GetFileSetByNameAndByUrl()
        {
            m_Media.AddFileSet(Zip("a.txt", "a"), "Fetched");
            MediaFileSet byName = m_Media.GetFileSet("Fetched");
            Assert.Equal(Services.AccountId, byName.AccountId);
            Assert.Equal(new Uri(Root + "/Fetched"), byName.FileSetUrl);
            Assert.Equal("Fetched", m_Media.GetFileSet(new Uri(Root + "/Fetched")).Name);
            // An unknown name gives null rather than an exception.
            Assert.Null(m_Media.GetFileSet("Never added"));
        }

        [Fact]
        public void AddFileSetFromPathAndStreamReplacesAnExistingSet()
        {
            MediaFileSet fromPath = m_Media.AddFileSet(ZipFile("old.txt", "old"), "Added");
            Assert.Equal("Added", fromPath.Name);
            Assert.Equal(new[] { "old.txt" }, fromPath.GetFiles().Select(f => f.FileName));

            // Same name as the set added from a path, so the listing holding only new.txt shows
            // the old contents were replaced, not merged.
            MediaFileSet fromStream = m_Media.AddFileSet(Zip("new.txt", "new"), "Added");
            Assert.Equal(new[] { "new.txt" }, fromStream.GetFiles().Select(f => f.FileName));

            // A zip that another reader holds open is only read.
            string held = ZipFile("held.txt", "held");
            // The held handle lets others only read, so AddFileSet must open the file with read
            // access alone or the open would fail.
            using (File.Open(held, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.Equal("Added", m_Media.AddFileSet(held, "Added").Name);
            }
        }

        [Fact]
        public void DeleteFileSetByNameUrlAndSet()
        {
            m_Media.AddFileSet(Zip("a.txt", "a"), "Gone1");
            Assert.True(m_Media.DeleteFileSet("Gone1"));
            m_Media.AddFileSet(Zip("a.txt", "a"), "Gone2");
            Assert.True(m_Media.DeleteFileSet(new Uri(Root + "/Gone2")));
            MediaFileSet set = m_Media.AddFileSet(Zip("a.txt", "a"), "Gone3");
            Assert.True(set.Delete());
            Assert.True(set.HasBeenDeleted);
            Assert.DoesNotContain(m_Media.ListFileSets(), s => s.Name.StartsWith("Gone"));
            // Deleting a set that is already gone throws rather than returning false.
            Assert.Throws<LiveNetRequestException>(() => m_Media.DeleteFileSet("Gone1"));
        }

        [Fact]
        public void GetFilesListsNamesTypesAndSizes()
        {
            MediaFile[] files = m_Media.AddFileSet(Zip("page.html", "<p>hi</p>", "media/clip.txt", "twelve bytes"), "Files").GetFiles();
            // Listed by file name, not by order in the zip: "media/clip.txt" comes before
            // "page.html".
            Assert.Equal(new[] { "media/clip.txt", "page.html" }, files.Select(f => f.FileName));
            Assert.Equal(new[] { "text/plain", "text/html" }, files.Select(f => f.MimeType));
            // "twelve bytes" is 12 UTF-8 bytes and "<p>hi</p>" is 9, matching the order above.
            Assert.Equal(new[] { 12, 9 }, files.Select(f => f.ByteSize));
            // The folder inside the zip is kept in the URL: Root/Files/media/clip.txt.
            Assert.Equal(new Uri(Root + "/Files/media/clip.txt"), files[0].FileUrl);
        }

        [Fact]
        public void GetFileStreamReadsTheFilesBytes()
        {
            MediaFile file = m_Media.AddFileSet(Zip("data.txt", "the content"), "Read").GetFiles().Single();
            using (StreamReader reader = new StreamReader(file.GetFileStream(), Encoding.UTF8))
            {
                Assert.Equal("the content", reader.ReadToEnd());
            }
        }

        [Fact]
        public void WrongKeyIsRefused()
        {
            // The service's 401 status is expected to appear in the exception's message.
            Assert.Contains("(401)", Assert.Throws<LiveNetRequestException>(() => Services.Media("wrong").ListFileSets()).Message);
        }

        [Fact]
        public void ZipPathIsCheckedBeforeUpload()
        {
            // The missing file must be reported as FileNotFoundException before any request is
            // made.
            Assert.Throws<FileNotFoundException>(() => m_Media.AddFileSet(Path.Combine(Path.GetTempPath(), "missing.zip"), "Missing"));
            // GetTempFileName creates an empty file, so the path exists but holds no zip.
            string notZip = Path.GetTempFileName();
            Assert.Equal("Not a zip file", Assert.Throws<LiveNetException>(() => m_Media.AddFileSet(notZip, "NotZip")).Message);
        }

        [Fact]
        public void FilesOfADeletedSetCannotBeRead()
        {
            MediaFileSet set = m_Media.AddFileSet(Zip("a.txt", "a"), "Deleted");
            // The file is taken while the set exists, so the read below is of a file whose set was
            // deleted after it was listed.
            MediaFile file = set.GetFiles().Single();
            set.Delete();
            Assert.Throws<LiveNetException>(() => file.GetFileStream());
        }
    }
}
