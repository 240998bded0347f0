/*
 * Starts one photo service and one media service when the class is first used, points their public
 * prefixes at them, and hands out LivePhotos and LiveMedia clients for the fixed user and account,
 * using the correct token or key unless the caller passes another.
 */
using LiveNet.Authentication;
using LiveNet.Photos;
using LiveNet.Silverlight;
using LiveNet.Stubs;

namespace LiveNet.Tests
{
    /// <summary>
    /// The stand-ins, started once for the test run, with the services' public hosts pointed at them.
    /// </summary>
    public static class Services
    {
        public const string UserId = "user1";
        public const string Token = "photo-token";
        public const string AccountId = "account1";
        public const string AccountKey = "media-key";

        /// <summary>
        /// Static field initializers run before the static constructor body, so both addresses
        /// exist by the time they are registered.
        /// </summary>
        private static readonly PhotoService s_Photos = new PhotoService(UserId, Token);
        private static readonly MediaService s_Media = new MediaService(AccountId, AccountKey);

        /// <summary>
        /// Tests only reach the services through Photos or Media, both static members, so
        /// registration is done before any client sends a request.
        /// </summary>
        static Services()
        {
            Redirect.Register(PhotoService.PublicPrefix, s_Photos.Address);
            Redirect.Register(MediaService.PublicPrefix, s_Media.Address);
        }

        public static LivePhotos Photos(string token = Token)
        {
            return new LivePhotos(UserId, token, AuthenticationToken.DomainAuthenticationToken);
        }

        public static LiveMedia Media(string key = AccountKey)
        {
            return new LiveMedia(AccountId, key);
        }
    }
}
