/*
 * Tests the library's shared base: the user agent taken from configuration, the Authorization
 * header for each token type, the rooted base's URL and method checks, credential checks, and
 * loading and validating the generic authorization configuration element. CallerService and
 * CallerRootedService derive from the two LiveNetBase forms just to expose the protected
 * BuildRequest, while Permission and AuthorizationSection give the generic element a flags enum
 * and a section to sit in. Message reads expected texts from the library's resources and is also
 * used by PhotoTests. LoadAuthorization writes a temporary configuration file holding given
 * attributes and opens it as a mapped configuration.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Resources;

using LiveNet.Authentication;
using LiveNet.Configuration;
using LiveNet.Silverlight;
using Xunit;

namespace LiveNet.Tests
{
    // A caller's own service classes, built on the library's two bases.
    public sealed class CallerService : LiveNetBase
    {
        /// <summary>
        /// The base checks the arguments here, as CredentialsAreCheckedBeforeAnyRequest shows, so a
        /// bad user id or token fails at construction.
        /// </summary>
        public CallerService(string userId, string token, AuthenticationToken tokenType) : base(userId, token, tokenType) { }

        /// <summary>
        /// Always GET, the method RequestsCarryTheTokensAuthorizationHeader expects.
        /// </summary>
        public HttpWebRequest Request(string url) { return BuildRequest(new Uri(url), "GET"); }
    }

    public sealed class CallerRootedService : LiveNetBase<DefaultRequestCreator, DefaultAuthenticationDetails>
    {
        /// <summary>
        /// Requests built by this service must lie below its fixed root, and carry the domain token
        /// "dat".
        /// </summary>
        public CallerRootedService() : base(new DefaultAuthenticationDetails("user", "dat", AuthenticationToken.DomainAuthenticationToken), new Uri("https://example.invalid/root")) { }

        public HttpWebRequest Request(string url, string method) { return BuildRequest(new Uri(url), method); }
    }

    [Flags]
    public enum Permission { None = 0, Contacts = 1, Photos = 2 }

    public sealed class AuthorizationSection : ConfigurationSection
    {
        [ConfigurationProperty("authorization", IsRequired = true)]
        public AuthorizationConfigElement<Permission> Authorization
        {
            // The configuration indexer returns a plain object, so the element is cast to its
            // generic type.
            get { return (AuthorizationConfigElement<Permission>)this["authorization"]; }
        }
    }

    public class SharedTests
    {
        /// <summary>
        /// A message from one of the library's embedded resources, e.g. ("LiveNetResources", "CreateAlbumException").
        /// </summary>
        public static string Message(string resource, string name)
        {
            // The resource base name is "LiveNet." plus the given name, looked up in the assembly
            // holding LiveNetBase in the current UI culture; GetString returns null for an unknown
            // entry name.
            return new ResourceManager("LiveNet." + resource, typeof(LiveNetBase).Assembly).GetString(name);
        }

        [Fact]
        public void ApplicationNameFromConfigIsEveryRequestsUserAgent()
        {
            // "LiveNet tests" comes from the test run's configuration file, and both base forms
            // are expected to use it as every request's UserAgent.
            Assert.Equal("LiveNet tests", ConfigurationSectionHandler.Get().ApplicationName);
            Assert.Equal("LiveNet tests", new CallerService("user", "t", AuthenticationToken.RelyingPartySuite).Request("https://example.invalid/a").UserAgent);
            HttpWebRequest request = new CallerRootedService().Request("https://example.invalid/root/a", "PUT");
            Assert.Equal("LiveNet tests", request.UserAgent);
            Assert.Equal("PUT", request.Method);
            // The domain token goes out as DomainAuthToken with the token quoted in the at
            // parameter.
            Assert.Equal("DomainAuthToken at=\"dat\"", request.Headers["Authorization"]);
        }

        [Theory]
        [InlineData(AuthenticationToken.DomainAuthenticationToken, "DomainAuthToken at=\"tok\"")]
        [InlineData(AuthenticationToken.RelyingPartySuite, "WLID1.0 t=\"tok\"")]
        public void RequestsCarryTheTokensAuthorizationHeader(AuthenticationToken tokenType, string header)
        {
            // The request creator used on its own and the base class's BuildRequest must produce
            // the same header for the same token type.
            HttpWebRequest created = new DefaultRequestCreator().Create(new Uri("https://example.invalid/x"), new DefaultAuthenticationDetails("user", "tok", tokenType));
            Assert.Equal(header, created.Headers["Authorization"]);

            HttpWebRequest built = new CallerService("user", "tok", tokenType).Request("https://example.invalid/x");
            Assert.Equal(header, built.Headers["Authorization"]);
            Assert.Equal("GET", built.Method);
        }

        [Fact]
        public void RootedServiceRefusesUrlsOutsideItsRootAndAnEmptyMethod()
        {
            CallerRootedService service = new CallerRootedService();
            ArgumentException outside = Assert.Throws<ArgumentException>(() => service.Request("https://example.invalid/other", "GET"));
            // The placeholder is filled with "requesting" for this base, where LivePhotos uses
            // "photo".
            Assert.StartsWith(string.Format(Message("LiveNetResources", "InvalidRootUrlException"), "requesting"), outside.Message);
            // An empty method is refused as ArgumentNullException, the same as a missing one, and
            // Assert.Throws requires that exact type.
            Assert.Throws<ArgumentNullException>(() => service.Request("https://example.invalid/root/a", ""));
        }

        [Fact]
        public void CredentialsAreCheckedBeforeAnyRequest()
        {
            // Empty strings count as missing: an empty user id and a null token both give
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new CallerService("", "t", AuthenticationToken.RelyingPartySuite));
            Assert.Throws<ArgumentNullException>(() => new CallerService("u", null, AuthenticationToken.RelyingPartySuite));
            // A cast integer outside the enum's named values is refused with an ArgumentException
            // carrying the InvalidTokenTypeException message.
            ArgumentException badType = Assert.Throws<ArgumentException>(() => new CallerService("u", "t", (AuthenticationToken)7));
            Assert.StartsWith(Message("LiveNetResources", "InvalidTokenTypeException"), badType.Message);

            Assert.Throws<ArgumentNullException>(() => new DefaultAuthenticationDetails("u", "", AuthenticationToken.RelyingPartySuite));
            Assert.Throws<ArgumentException>(() => new DefaultAuthenticationDetails("u", "t", (AuthenticationToken)7));
            Assert.Throws<ArgumentNullException>(() => new LiveMediaAuthenticationDetails("", "key"));
            Assert.Throws<ArgumentNullException>(() => new LiveMediaAuthenticationDetails("id", ""));
        }

        private static AuthorizationSection LoadAuthorization(string attributes)
        {
            string file = Path.GetTempFileName();
            // The section is declared by its assembly-qualified type name so the configuration
            // system can load the test assembly's class; inside the section element sits the
            // element also named authorization.
            File.WriteAllText(file,
                "<configuration><configSections><section name=\"authorization\" type=\"" + typeof(AuthorizationSection).AssemblyQualifiedName + "\" /></configSections>" +
                "<authorization><authorization " + attributes + " /></authorization></configuration>");
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = file;
            // The map makes the configuration system read this file as the executable's
            // configuration, and GetSection returns the declared section typed as
            // AuthorizationSection.
            return (AuthorizationSection)ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).GetSection("authorization");
        }

        [Fact]
        public void AuthorizationElementLoadsFromACallersSection()
        {
            AuthorizationConfigElement<Permission> element = LoadAuthorization(
                "permissionReturnUrl=\"https://example.invalid/return\" privacyUrl=\"~/privacy.htm\" permissionString=\"Contacts, Photos\" useHttps=\"false\"").Authorization;
            Assert.Equal("https://example.invalid/return", element.PermissionReturnUrl);
            // An app-relative "~/" path loads as written.
            Assert.Equal("~/privacy.htm", element.PrivacyUrl);
            Assert.Equal(Permission.Contacts | Permission.Photos, element.PermissionString);
            // The explicit false overrides the element's default.
            Assert.False(element.UseHttps);

            // With useHttps left out the element reads true.
            Assert.True(LoadAuthorization("permissionReturnUrl=\"http://a.invalid/r\" privacyUrl=\"http://a.invalid/p\" permissionString=\"Photos\"").Authorization.UseHttps);
        }

        [Fact]
        public void AuthorizationValidatorRefusesAUrlItsPatternRefuses()
        {
            // Mono runs no property validator on a loaded element, so the caller validates it.
            AuthorizationConfigElementValidator<Permission> validator = new AuthorizationConfigElementValidator<Permission>();
            Assert.True(validator.CanValidate(typeof(AuthorizationConfigElement<Permission>)));
            // CanValidate accepts the generic element type but not its ConfigurationElement base.
            Assert.False(validator.CanValidate(typeof(ConfigurationElement)));

            // An absolute return URL and an app-relative privacy URL pass without an exception.
            validator.Validate(LoadAuthorization("permissionReturnUrl=\"https://a.invalid/r\" privacyUrl=\"~/p\" permissionString=\"Photos\"").Authorization);
            ConfigurationErrorsException returnUrl = Assert.Throws<ConfigurationErrorsException>(() => validator.Validate(
                LoadAuthorization("permissionReturnUrl=\"not a url\" privacyUrl=\"https://a.invalid/p\" permissionString=\"Photos\"").Authorization));
            Assert.Equal("PermissionReturnUrl is not a valid url.", returnUrl.Message);
            ConfigurationErrorsException privacy = Assert.Throws<ConfigurationErrorsException>(() => validator.Validate(
                LoadAuthorization("permissionReturnUrl=\"https://a.invalid/r\" privacyUrl=\"privacy\" permissionString=\"Photos\"").Authorization));
            // A bare relative value such as "privacy" is refused even though "~/p" passes, and
            // each refused property names itself in the message.
            Assert.Equal("PrivacyUrl is not a valid url.", privacy.Message);
        }
    }
}
