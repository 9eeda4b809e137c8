/*
 * Checks helper rules inside the test process, with no phone: token decryption, token and settings
 * storage, and file download. Each test works in the empty data folder that FreshPhone sets.
 * Parallel runs are switched off for the whole assembly because XDG_DATA_HOME is a single variable
 * for the process, which concurrent tests would change under each other.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using GesDocumentXamarin.Cryptography;
using GesDocumentXamarin.Helpers;
using GesDocumentXamarin.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GesDocumentXamarin.Tests
{
    public class RulesTests : FreshPhone
    {
        /// <summary>
        /// Key in the JSON array form that CryptographyHelper.Decrypt takes; ServerTests decrypts
        /// the server's tokens with it as well.
        /// </summary>
        public const string CryptoKey = "[240,237,179,117,49,119,63,160,61,49,214,41,147,232,203,109,219,145,212,37,44,204,57,148,157,139,162,18,146,181,7,16]";

        [Fact]
        public void DecryptReadsAesCbcUnderAZeroIvAndThrowsOnMalformedInput()
        {
            using var aes = Aes.Create();
            aes.Key = Newtonsoft.Json.JsonConvert.DeserializeObject<byte[]>(CryptoKey);
            // Encrypts the way AuthServer does, CBC under a zero IV with PKCS7 padding, so the 7
            // bytes of token-1 fill one 16-byte block.
            var cipher = Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes("token-1"), new byte[16]));

            Assert.Equal("token-1", CryptographyHelper.Decrypt(cipher, CryptoKey));
            Assert.Throws<FormatException>(() => CryptographyHelper.Decrypt("not base64!", CryptoKey));
            // Sixteen zero bytes make one whole block that was not encrypted from padded text, so
            // removing the padding fails; ThrowsAny also accepts derived exception types.
            Assert.ThrowsAny<CryptographicException>(() => CryptographyHelper.Decrypt(Convert.ToBase64String(new byte[16]), CryptoKey));
        }

        [Fact]
        public void SetTokensKeepsTheStoredTokenWhereAFieldIsEmptyAndClearSettingsEmptiesBoth()
        {
            SettingsHelper.SetTokens(new CredentialsModel { authToken = "auth", refreshToken = "refresh" });
            SettingsHelper.SetTokens(new CredentialsModel { authToken = "auth2", refreshToken = "" });
            Assert.Equal("auth2", SettingsHelper.AuthorizationToken);
            Assert.Equal("refresh", SettingsHelper.RefreshSessionToken);

            SettingsHelper.ClearSettings();
            Assert.Equal("", SettingsHelper.AuthorizationToken);
            Assert.Equal("", SettingsHelper.RefreshSessionToken);
        }

        [Fact]
        public void GeneralSettingsAreEmptyUntilWrittenThenKept()
        {
            // Nothing is stored yet in the fresh data folder, and the value reads as empty.
            Assert.Equal("", Settings.GeneralSettings);
            Settings.GeneralSettings = "general";
            Assert.Equal("general", Settings.GeneralSettings);
        }

        [Fact]
        public void DownloadFileSavesTheFileIntoTheDownloadsFolder()
        {
            using var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:5081/");
            listener.Start();
            // Answers only the first request, with the body report.
            listener.GetContextAsync().ContinueWith(request =>
            {
                request.Result.Response.OutputStream.Write(Encoding.UTF8.GetBytes("report"));
                request.Result.Response.Close();
            });

            // Start in the stubs' download manager waits for the bytes and writes them before it
            // returns, so the file can be checked at once.
            NetworkHelper.DownloadFile("http://localhost:5081/files/report.pdf");

            // Saved under GesDocumentXamarin/Downloads in the data folder and named after the URL
            // path's last segment.
            var saved = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "GesDocumentXamarin", "Downloads", "report.pdf");
            Assert.Equal("report", File.ReadAllText(saved));
        }
    }
}
