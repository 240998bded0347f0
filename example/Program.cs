/*
 * Runs the photo and media clients end to end against two in-process services. It starts both
 * services and routes each public url prefix to its local address. It then creates an album,
 * uploads the given photo, lists the album, and reads and deletes each photo before deleting the
 * album. Last, it uploads the zip as a file set, lists its files, reads the first bytes of one and
 * deletes the set. Every client call must happen inside the using block, because the services stop
 * when it ends.
 */
using System;
using System.Drawing;
using System.IO;

using LiveNet.Authentication;
using LiveNet.Photos;
using LiveNet.Silverlight;
using LiveNet.Stubs;

namespace LiveNet.Example
{
    /// <summary>
    /// Runs LivePhotos and LiveMedia against the stand-ins, on a photo file and a zip file.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly two arguments are needed, the photo and the zip; exit code 2 marks wrong
            // usage and 0 success.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono LiveNet.Example.exe PHOTO.jpg FILES.zip");
                return 2;
            }

            using (PhotoService photoService = new PhotoService("example-user", "example-token"))
            using (MediaService mediaService = new MediaService("example-account", "example-key"))
            {
                // Registration must come before the first client request, since a prefix keeps the
                // first address it is given for the life of the process; the false result of a
                // repeated prefix is ignored here.
                Redirect.Register(PhotoService.PublicPrefix, photoService.Address);
                Redirect.Register(MediaService.PublicPrefix, mediaService.Address);

                // The user id and token must match those the PhotoService was started with, or
                // every request gets 401.
                LivePhotos photos = new LivePhotos("example-user", "example-token", AuthenticationToken.DomainAuthenticationToken);
                Album album = photos.CreateAlbum("Example");
                Console.WriteLine("Album: {0} at {1}", album.Name, album.AlbumUrl);
                using (Stream photoFile = File.OpenRead(args[0]))
                {
                    Photo added = photos.AddPhoto(photoFile, album.AlbumUrl, Path.GetFileName(args[0]), "Added by the example");
                    Console.WriteLine("Photo: {0}, caption \"{1}\"", added.Name, added.Caption);
                }
                // Each listed photo is fetched as an image and then deleted, so the album is empty
                // by the time it is deleted.
                foreach (Photo photo in photos.ListPhotos(album.AlbumUrl))
                {
                    Console.WriteLine("Listed: {0} at {1}", photo.Name, photo.PhotoUrl);
                    using (Image image = photos.GetImage(photo.PhotoUrl))
                    {
                        Console.WriteLine("Image: {0} x {1} pixels", image.Width, image.Height);
                    }
                    Console.WriteLine("Photo deleted: {0}", photos.DeletePhoto(photo));
                }
                Console.WriteLine("Album deleted: {0}", photos.DeleteAlbum(album));

                // The id and key must match the MediaService's, which compares the Basic
                // credentials header exactly.
                LiveMedia media = new LiveMedia("example-account", "example-key");
                MediaFileSet fileSet = media.AddFileSet(Path.GetFullPath(args[1]), "Example");
                Console.WriteLine("File set: {0} at {1}, application: {2}", fileSet.Name, fileSet.FileSetUrl, fileSet.IsApp);
                MediaFile[] files = fileSet.GetFiles();
                foreach (MediaFile file in files)
                {
                    Console.WriteLine("File: {0}, {1}, {2} bytes", file.FileName, file.MimeType, file.ByteSize);
                }
                if (files.Length > 0)
                {
                    // The buffer holds at most 16 bytes: a 5-byte file gives a 5-byte buffer, a
                    // 100-byte file a 16-byte one.
                    byte[] first = new byte[Math.Min(16, files[0].ByteSize)];
                    using (Stream stream = files[0].GetFileStream())
                    {
                        int read = 0;
                        int count;
                        // Read may return fewer bytes than asked, so the loop repeats until the
                        // buffer is full or Read returns 0; if the stream ends early, the unfilled
                        // tail stays zero.
                        while (read < first.Length && (count = stream.Read(first, read, first.Length - read)) > 0)
                        {
                            read += count;
                        }
                    }
                    Console.WriteLine("First bytes of {0}: {1}", files[0].FileName, BitConverter.ToString(first));
                }
                // Delete returns the service's answer and also records it in HasBeenDeleted.
                Console.WriteLine("File set deleted: {0}", fileSet.Delete());
            }
            return 0;
        }
    }
}
